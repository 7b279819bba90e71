using UnityEngine;

/// <summary>
/// Base of the shop's items; ControleDeDados tells the kinds apart by type.
/// </summary>
public class ItemDaLoja : ScriptableObject
{
    public int chave; // Chave no inventario
    public int custo; // Em cristais
    public Sprite icone;
}
