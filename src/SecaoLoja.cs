/*
 * Editor-creatable asset holding a named group of shop items.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Seção da Loja", menuName = "Nova Secção de Loja", order = 0)]
public class SecaoLoja : ScriptableObject
{
    public string nome;

    public ItemDaLoja[] itens;

}
