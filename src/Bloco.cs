/*
 * Moves a track block sideways between a fixed set of lanes and builds its contents from a layout
 * grid. Start finds the "Pivo/Mesh" renderer, instantiates prefabs from the layout under "Pivo",
 * and colours them. Each frame, a selected block may follow the mouse horizontally;
 * AtualizarPosicao then snaps the target x to whole lane widths and eases toward it. The target
 * moves either through the step methods or the mouse drag. Once the block falls
 * distanciaMaximaDoJogador behind the player on z, it notifies GameManager and destroys itself.
 */
using UnityEngine;
using System;

public class Bloco : MonoBehaviour
{
    // ############################### Static Fields ###############################
    public static int numeroDeRotas = 3;
    public static float larguraDaRota = 1;
    public static float sensibilidadeMovimento = .15f;
    public static float duracaoTrocaDeRota = 0.1f;
    public static float distanciaMaximaDoJogador = 15;


    // ############################# Unity Component Fields ############################
    public LayoutBloco layout;
    public Color cor;
    public Color corObstaculos;
    [SerializeField] private Texture2D texturaBorda;
    [SerializeField] private Texture2D texturaBordaSelecionada;

    [Header("Propriedades Físicas")]
    public Vector2 tamanho = new Vector2(3, 6);

    [Header("Propriedades Especiais")]
    public bool moveLateralmente = true;
    public bool movimentoDigital;
    public bool gerarItens;
    public int[,] conteudo = new int[10, 10];
    [Header("Conteudo")]
    public GameObject[] objetos;
    /// <summary>
    /// Set only by SelecionarBloco and DeselecionarBloco, and it gates both the step moves and the
    /// mouse drag.
    /// </summary>
    private bool selecionado;


    // ############################### Private Fields ##############################
    private Vector2 ultimaPosicaoCursor;
    /// <summary>
    /// Unsnapped horizontal target: drags accumulate fractional offsets here until they cross a
    /// lane boundary in AtualizarPosicao.
    /// </summary>
    private Vector3 posicaoIntermediaria;
    /// <summary>
    /// SmoothDamp's velocity state, carried from frame to frame.
    /// </summary>
    private Vector3 velocidade;
    private MeshRenderer mesh;


    // ################################ Unity Events ###############################
    void Start()
    {
        mesh = transform.Find("Pivo/Mesh").GetComponent<MeshRenderer>();
        posicaoIntermediaria = transform.position;
        GerarConteudo();
        DefinirCor();
    }

    void Update()
    {
        if (selecionado && moveLateralmente && !movimentoDigital)
        {
            MoverBlocoAnalogicamente();
        }

        AtualizarPosicao();
    }


    // ############################# Funções Internas ##############################
    void IrParaRotaAleatoria()
    {
        // With three lanes the integer bounds are -1 and 1, and the integer overload of
        // Random.Range excludes its maximum, so direcao is -1 or 0.
        int direcao = UnityEngine.Random.Range(-numeroDeRotas / 2, numeroDeRotas / 2);
        transform.position = new Vector3(((int)(direcao / larguraDaRota)) * larguraDaRota, transform.position.y, transform.position.z);
    }

    void AtualizarPosicao()
    {
        // The int cast truncates toward zero, so with lane width 1 a target of 0.8 snaps to 0 and
        // -1.4 to -1; y and z keep their current values.
        Vector3 posicaoFinal = new Vector3(((int)(posicaoIntermediaria.x / larguraDaRota)) * larguraDaRota, transform.position.y, transform.position.z);
        transform.position = Vector3.SmoothDamp(transform.position, posicaoFinal, ref velocidade, duracaoTrocaDeRota);
        // Depends on Jogador.main being set.
        if (transform.position.z <= Jogador.main.transform.position.z - distanciaMaximaDoJogador) DestruirBloco();
    }

    private void DestruirBloco()
    {
        GameManager.main.BlocoDestruido();
        Destroy(gameObject);
    }

    public void MoverParaDireita()
    {
        // The bound uses integer division, so with three lanes the target steps within -1 to 1.
        if (moveLateralmente && selecionado && posicaoIntermediaria.x < numeroDeRotas / 2) posicaoIntermediaria += new Vector3(larguraDaRota, 0, 0);
    }

    public void MoverParaEsquerda()
    {
        if (moveLateralmente && selecionado && posicaoIntermediaria.x > -numeroDeRotas / 2) posicaoIntermediaria -= new Vector3(larguraDaRota, 0, 0);
    }
    
    private void MoverBlocoAnalogicamente()
    {
        float novaPosicao = Input.mousePosition.x;
        // The mouse's pixel movement since the last frame is scaled by sensibilidadeMovimento/10:
        // 100 px at 0.15 moves the target 1.5 units.
        posicaoIntermediaria += new Vector3(novaPosicao - ultimaPosicaoCursor.x, 0, 0) * sensibilidadeMovimento / 10;

        // Keeps the target between the outermost lanes.
        float movPossivel = Mathf.Clamp(posicaoIntermediaria.x, -numeroDeRotas / 2, numeroDeRotas / 2);
        posicaoIntermediaria = new Vector3(movPossivel, posicaoIntermediaria.y, posicaoIntermediaria.z);

        // Storing x makes the next frame measure only new movement; y keeps the value recorded at
        // selection.
        ultimaPosicaoCursor = new Vector2(novaPosicao, ultimaPosicaoCursor.y);
    }

    private void GerarConteudo()
    {
        // Ta em dois for para usar a lógica do layout
        Transform pivo = transform.Find("Pivo");
        for (int linha = 0; linha < tamanho.y; linha++)
        {
            for (int coluna = 0; coluna < tamanho.x; coluna++)
            {
                // Each layout cell indexes objetos, and 0 means empty, so objetos[0] is never
                // instantiated.
                int conteudo = layout.linha[linha].coluna[coluna];
                if (conteudo > 0)
                {
                    GameObject o = Instantiate(objetos[conteudo], pivo);
                    // Centres the grid on the pivot; in a 3x6 block, column 0 row 0 lands at x -1,
                    // z 2.5, half a unit up.
                    o.transform.localPosition = new Vector3(-tamanho.x / 2 + coluna + 0.5f, 0.5f, tamanho.y / 2 - linha - 0.5f);

                    // With gerarItens off, spawned objects that carry an Item component are
                    // created but deactivated.
                    if (!gerarItens)
                    {
                        Item i = o.GetComponent<Item>();
                        if (i) o.SetActive(false);
                    }
                }
            }
        }
    }

    // ################################## Metodos Publicos ###################################
    public void DefinirCor()
    {
        Transform pivo = transform.Find("Pivo");
        // Only direct children of Pivo that have a MeshRenderer are recoloured; obstacles also
        // store their colour on the Obstaculo component.
        foreach (Transform objeto in pivo)
        {
            MeshRenderer objetoMesh = objeto.GetComponent<MeshRenderer>();
            if (objetoMesh)
            {
                Obstaculo obstaculo = objeto.GetComponent<Obstaculo>();
                if (!obstaculo)
                {
                    objetoMesh.material.color = cor;
                }
                else
                {
                    objetoMesh.material.color = corObstaculos;
                    obstaculo.cor = corObstaculos;
                }
            }
        }
    }

    public void SelecionarBloco(Vector2 posicaoCursor)
    {
        // A repeated call while already selected keeps the original cursor anchor.
        if (selecionado) return;

        ultimaPosicaoCursor = posicaoCursor;

        selecionado = true;
        // The mesh's second material is the border, and selection swaps its texture.
        mesh.materials[1].mainTexture = texturaBordaSelecionada;
    }

    public void DeselecionarBloco()
    {
        if (!selecionado) return;
        selecionado = false;
        mesh.materials[1].mainTexture = texturaBorda;
    }
}
