/*
 * Shop item for the trail's skins; it adds nothing to ItemDaLoja.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Skin de Rastro", menuName = "Nova Skin de Rastro", order = 2)]
public class SkinDeRastro : ItemDaLoja
{
}
