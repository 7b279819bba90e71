/*
 * Shop item for the player's skins; it adds nothing to ItemDaLoja.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Skin de Jogador", menuName = "Nova Skin de Jogador", order = 1)]
public class SkinDeJogador : ItemDaLoja
{
}
