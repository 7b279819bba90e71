using UnityEngine;

[CreateAssetMenu(fileName = "Modo de Jogo", menuName = "Novo Modo de Jogo", order = 1)]
public class ModoDeJogo : ScriptableObject
{
    [Header("Identificação")]
    public int id; // Indexes the records and the saved maps
    public string leaderboardID;
    public bool desbloqueado;

    [Header("Visual")]
    public GameObject fundo;
    public Gradient gradientePlataformas;
    public Gradient gradienteObstaculos;
    public int distanciaGradiente;

    [Header("Velocidade")]
    public float velocidadeInicial;
    public float aceleracao;

    [Header("Levels")]
    public int[] tabelaTamanhoLevel; // Blocos por level
    public int[] tabelaEspacamentoCristais; // Blocos entre dois blocos com cristais

    [Header("Layouts")]
    public LayoutBloco layoutEspaco;
    public LayoutBloco layoutCheckpoint;
    public LayoutBloco[] layouts; // Do mais fácil ao mais difícil, um a mais por level

    LayoutBloco ultimoLayout;

    public void Inicializar()
    {
        ultimoLayout = null;
    }

    public void CarregarDados()
    {
        desbloqueado = ControleDeDados.main.mapas[id];
    }

    public int TamanhoLevel(int level)
    {
        return DaTabela(tabelaTamanhoLevel, level);
    }

    public int EspacamentoCristais(int level)
    {
        return DaTabela(tabelaEspacamentoCristais, level);
    }

    // Usa o ultimo valor da tabela depois do fim dela
    int DaTabela(int[] tabela, int level)
    {
        return tabela[System.Math.Min(level, tabela.Length - 1)];
    }

    public LayoutBloco EscolherLayout(int level, bool espaco, bool checkpoint)
    {
        if (checkpoint) return layoutCheckpoint;
        if (espaco) return layoutEspaco;

        // Level 0 reaches the first two layouts; never the same one twice in a row
        int alcancados = System.Math.Min(level + 2, layouts.Length);
        LayoutBloco escolhido;
        do
        {
            escolhido = layouts[Random.Range(0, alcancados)];
        } while (escolhido == ultimoLayout && alcancados > 1);

        ultimoLayout = escolhido;
        return escolhido;
    }
}
