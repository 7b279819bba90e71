using UnityEngine;

/// <summary>
/// A block's content: linha[row].coluna[column], 0 for an empty cell, else an index of Bloco.objetos.
/// </summary>
[CreateAssetMenu(fileName = "Layout", menuName = "Novo Layout de Bloco", order = 2)]
public class LayoutBloco : ScriptableObject
{
    [System.Serializable]
    public class Linha
    {
        public int[] coluna;
    }

    public Bloco prefab;
    public Linha[] linha;
}
