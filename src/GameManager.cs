using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class GameManager : MonoBehaviour
{
    [Header("Jogabilidade")]
    public ModoDeJogo[] modos;
    public static int modosDeJogo = 3;
    public int modoAtual = 0;
    public static int quantidadeMaximaDeBlocos = 11;
    public int levelInicial;
    public int[] tabelaCustoReviver;

    [Header("Interface")]
    public TextMeshProUGUI textoCristais;
    public TextMeshProUGUI textoLevel;
    public TextMeshProUGUI textoDistancia;
    public Animator textoCheckpoint;

    [Header("Janelas")]
    public GameObject interfaceDeJogo;
    public GameObject prefabMenuPrincipal;
    public GameObject prefabJanelaFimDeJogo;
    public GameObject prefabJanelaAnuncio;
    public GameObject prefabTelaPause;
    public GameObject prefabJanelaContagem;

    [Header("Variaveis Públicas")]
    public int[] recorde;
    public int antigoRecorde;
    public int antigoRecordeCristais;
    public int custoReviver;
    public int checkpoint;

    [Header("Pivos")]
    public Transform cameraFundo;

    // Constantes
    public static Vector3 posicaoPrimeiroBloco = new Vector3(0, 0, -9);
    private const int blocosPorCor = 30;

    // Variáveis privadas
    ControleDeDados dados;
    GameObject fundo;
    public static GameManager main;
    Transform mapa;
    Bloco ultimoBloco;
    Color corAtual;
    Color proximaCor;
    float indexCorAtual;
    bool ultimoClaro;
    int quantidadeDeBlocos;
    int espacamentoCristais;

    int tamanhoLevelAtual = 0;
    int espacamento;
    int vidasGanhas; // Vidas ganhas após a última moeda gasta
    bool pausado;

    // Variáveis acessadas via UI
    int levelConstruido; // Atribua apenas por esse script
    public int LevelConstruido
    {
        get { return levelConstruido; }
        set { levelConstruido = value; }
    }
    public int Recorde
    {
        // The mode's id indexes an array sized modos.Length, so ids must lie in 0..modos.Length-1.
        get { return recorde[modos[modoAtual].id]; }
        set { recorde[modos[modoAtual].id] = value; }
    }
    int cristais;
    public int Cristais
    {
        get { return cristais; }
        set
        {
            cristais = value;
            AtualizaTextos();
        }
    }
    int cristaisPerdidos;
    public int CristaisPerdidos
    {
        get { return cristaisPerdidos; }
        set { cristaisPerdidos = value; }
    }
    int cristalTotal;
    int recordeCristais;
    public int RecordeCristais
    {
        get { return recordeCristais; }
        set { recordeCristais = value; }
    }
    int levelJogador;
    public int LevelJogador
    {
        get { return levelJogador; }
        set
        {
            levelJogador = value;
            AtualizaTextos();
        }
    }
    int distancia;
    public int Distancia
    {
        get { return distancia; }
        set
        {
            distancia = value;
            AtualizaTextos();
        }
    }
    public int CristalTotal
    {
        get { return cristalTotal; }
        set
        {
            cristalTotal = value;
            SalvarDados();
        }
    }

    // CHECKPOINTS
    int distanciaCheckpoint;
    int cristaisPerdidosCheckpoint;
    float velocidadeCheckpoint;


    // Métodos
    void Awake()
    {
        // Inicializa o GameManager de forma estática
        if (main == null)
        {
            main = this;
        }
        else if (main != this)
        {
            Destroy(gameObject);
        }
        // Salva o recorde de distância nessa variavel para ter o tamanho da quantidade de modos
        recorde = new int[modos.Length];

        dados = GetComponent<ControleDeDados>();
        CarregarDados();
    }

    void Start()
    {
        mapa = GameObject.Find("Mapa").transform;
        PararJogo();
        DefinirModoDeJogo(modoAtual);
    }



    public void BlocoDestruido()
    {
        quantidadeDeBlocos--;
        GerarNovoBloco(true); // Ao destruir um bloco, gera bloco novo
    }
    public void AtualizaTextos()
    {
        textoCristais.text = Cristais.ToString();
        textoLevel.text = LevelJogador.ToString();
        // TextMeshPro rich text draws the unit smaller than the number.
        textoDistancia.text = Distancia.ToString() + " <size=40>m</size>";
    }
    public void TelaDeAnuncio()
    {
        PararJogo();
        Instantiate(prefabJanelaAnuncio, transform);
    }
    public void FimDeJogo()
    {
        PararJogo();
        checkpoint = 0;
        // Records are updated first so that the CristalTotal setter, which saves, also writes the
        // new records.
        AtualizarRecordes();
        CristalTotal += Cristais;
        Instantiate(prefabJanelaFimDeJogo, transform);
    }
    public void AtualizarRecordes()
    {
        // Recorde de pontuação por distancia
        if (Distancia >= Recorde)
        {
            antigoRecorde = Recorde;
            Recorde = Distancia;

            if (Social.localUser.authenticated)
            {
                Social.ReportScore(Recorde, modos[modoAtual].leaderboardID, delegate(bool sucess) {
                    // handle success or failure
                    if (sucess) 
                    {
                        Debug.Log("Placar Atualizado");
                    } 
                    else 
                    {
                        Debug.Log("Erro ao atualizar Placar");
                    }
                });
            }
            
        }

        // Record de cristais coletados
        if (Cristais > RecordeCristais)
        {
            antigoRecordeCristais = RecordeCristais;
            RecordeCristais = Cristais;
        }
    }
    public void DefinirModoDeJogo(int novoModo)
    {
        modoAtual = novoModo;
        if (fundo)
        {
            Destroy(fundo);
        }
        fundo = Instantiate(
            modos[modoAtual].fundo,
            cameraFundo
        );
    }
    public void RecomecarJogo()
    {
        // Usa uma moeda para reiniciar a partir do último checkpoint
        if (Cristais < custoReviver)
        {
            FimDeJogo();
            Debug.Log("Isso nao deveria acontecer...");
            return;
        }
        // The map is cleared before the cost is charged and the level rebuilt from the checkpoint
        // level. The checkpoint is restored after IniciarLevel, which sets the mode's speed.
        LimparMapa();
        Cristais -= custoReviver;
        vidasGanhas++;

        // Atualiza o preco do proximo revive
        // Usa o ultimo valor da tabela caso ganhe mais vidas que a tabela
        int indexRevive;
        // vidasGanhas is at least 1 here, so the index is min(vidasGanhas, Length - 1). With a
        // 4-entry table, the revives cost entries 1, 2, 3, 3, and so on. Entry 0 is reached only
        // by a one-entry table. The table must not be empty.
        if (vidasGanhas < tabelaCustoReviver.Length - 1) 
            indexRevive = vidasGanhas;
        else 
            indexRevive = tabelaCustoReviver.Length - 1;
        custoReviver = tabelaCustoReviver[indexRevive];

        IniciarLevel(checkpoint);
        CarregarCheckpoint();
        Jogador.main.RecomecarJogo();
        GerarTodosBlocos();
        DespausarJogo();
    }
    public void NovoJogo()
    {
        // Reinicia todos valores para os valores iniciais
        LimparMapa();
        CarregarDados();
        antigoRecorde = Recorde;
        antigoRecordeCristais = dados.recordeCristais;
        // The first revive after a new game costs 0. The price only comes from the table once a
        // life has been bought.
        custoReviver = 0;
        vidasGanhas = 0;
        Cristais = 0;
        CristaisPerdidos = 0;
        Distancia = 0;
        LevelJogador = 0;

        corAtual = GerarCor();
        indexCorAtual = 0;

        IniciarLevel(levelInicial);
        Jogador.main.NovoJogo();
        MarcarCheckpoint(); // After the player has taken the mode's speed
        GerarTodosBlocos();
        DespausarJogo();
    }
    public void ProximoLevel()
    {
        // Writes the field directly, and AtualizaTextos is then called explicitly. The checkpoint
        // is taken at the new level.
        levelJogador++;
        AtualizaTextos();
        MarcarCheckpoint();
    }

    public void PararJogo()
    {
        Jogador.main.paralizado = true;
        // A timeScale of 0 freezes scaled-time movement and physics until RetomarJogo sets it back
        // to 1.
        Time.timeScale = 0;
        interfaceDeJogo.SetActive(false);
        pausado = true;
    }
    public void RetomarJogo()
    {
        Jogador.main.paralizado = false;
        Time.timeScale = 1;
        pausado = false;
        interfaceDeJogo.SetActive(true);
    }
    public void PausarJogo()
    {
        // Só pausa o jogo se estiver vivo
        if (!pausado && Jogador.main.vivo)
        {
            // Desativa o efeito das colisões
            ControleDeCamera.main.TremerTela(0,0);

            Instantiate(prefabTelaPause, transform);
            PararJogo();
        }
    }
    public void DespausarJogo() //Jogo vai ser despausado após tela de contagem fechar
    {
        // The countdown window is created only when the game is stopped. It is the one that
        // resumes play.
        if (pausado)
        {
            Instantiate(prefabJanelaContagem);
        }
    }
    public void MenuPrincipal()
    {
        PararJogo();
        LimparMapa();
        Jogador.main.transform.position = Vector3.zero;
        Jogador.main.EncerrarJogo();
        Instantiate(prefabMenuPrincipal, transform);
    }

    /// <summary>
    /// Snapshot restored by CarregarCheckpoint. checkpoint also selects the level IniciarLevel
    /// rebuilds from.
    /// </summary>
    void MarcarCheckpoint()
    {
        checkpoint = LevelJogador;
        distanciaCheckpoint = Distancia;
        cristaisPerdidosCheckpoint = CristaisPerdidos;
        velocidadeCheckpoint = Jogador.main.velocidade;

        // Efeito cada vez que um checkpoint é alcançado
        if (LevelJogador != 0)
        {
            textoCheckpoint.SetTrigger("Checkpoint");
        }
    }
    void CarregarCheckpoint()
    {
        Distancia = distanciaCheckpoint;
        cristaisPerdidos = cristaisPerdidosCheckpoint;
        Jogador.main.velocidadeInicial = velocidadeCheckpoint;
    }
    void LimparMapa()
    {
        foreach (Transform child in mapa)
        {
            Destroy(child.gameObject);
        }
        ultimoBloco = null;
        quantidadeDeBlocos = 0;
    }
    Color GerarCor()
    {
        return Color.black;
    }
    void GerarTodosBlocos()
    {
        for (int i = quantidadeDeBlocos; i <= quantidadeMaximaDeBlocos; i++)
        {
            GerarNovoBloco(false);
        }
    }
    /// <summary>
    /// Keeps the track at quantidadeMaximaDeBlocos blocks. Once the count reaches the cap, nothing
    /// is generated, so GerarTodosBlocos looping one step past the cap adds no extra block.
    /// </summary>
    void GerarNovoBloco(bool animarEntrada)
    {
        if (quantidadeDeBlocos >= quantidadeMaximaDeBlocos)
        {
            return;
        }

        // Pega a posicao z do ultimo bloco e Instacia o proximo
        Vector3 posicao = posicaoPrimeiroBloco;
        float espacamento = 0;
        if (ultimoBloco)
        {
            posicao = ultimoBloco.transform.position;
        }

        LayoutBloco layout = proximoLayout();
        Bloco novoBloco = Instantiate(
            layout.prefab,
            posicao,
            Quaternion.identity
        );
        novoBloco.transform.SetParent(mapa);
        novoBloco.layout = layout;

        // Adiciona o espaçamento para gerar o bloco encostado no ultimo
        if (ultimoBloco)
        {
            // Blocks are placed along z using tamanho.y. Starting from the last block's centre,
            // this shifts by half of each length so the edges touch. For example, lengths 10 and 6
            // give a shift of 8.
            espacamento = ultimoBloco.tamanho.y / 2 + novoBloco.tamanho.y / 2;
        }
        novoBloco.transform.position += new Vector3(0, 0, espacamento);

        // Cor do bloco efeito visual
        // indexCorAtual is a float, so this division is not integer division. With
        // distanciaGradiente 20, the sixth block evaluates at 5/20 = 0.25. The index stops growing
        // at distanciaGradiente, so later blocks stay at the gradient's end colour.
        Color cor = modos[modoAtual].gradientePlataformas.Evaluate(indexCorAtual / modos[modoAtual].distanciaGradiente);
        Color corObstaculos = modos[modoAtual].gradienteObstaculos.Evaluate(indexCorAtual / modos[modoAtual].distanciaGradiente);
        if (indexCorAtual < modos[modoAtual].distanciaGradiente)
        {
            indexCorAtual++;
        }

        // Anima entrada do bloco
        if (animarEntrada)
        {
            Animator animBloco = novoBloco.GetComponent<Animator>();
            if (animBloco) 
                animBloco.SetTrigger("Surgir");
        }

        // Mais claro a cada 2 blocos, efeito de sombra
        if (ultimoClaro)
            cor *= new Color(0.6f, 0.6f, 0.6f, 1);
        ultimoClaro = !ultimoClaro;

        // Verifica quando precisa gerar coins
        if (espacamentoCristais <= 0)
        {
            novoBloco.gerarItens = true;
            espacamentoCristais = modos[modoAtual].EspacamentoCristais(LevelConstruido);
        }
        else
            espacamentoCristais--;

        novoBloco.cor = cor;
        novoBloco.corObstaculos = corObstaculos;
        ultimoBloco = novoBloco;

        quantidadeDeBlocos++; // Conta a quantidade de blocos postos
    }
    LayoutBloco proximoLayout()
    {
        // Each built level takes TamanhoLevel blocks. The first `espacamento` of them are picked
        // with the second flag true: 6 at the start of a run and 2 after each level. The block
        // that closes a level uses the third flag. It is not counted, because tamanhoLevelAtual
        // restarts at 0.
        if (tamanhoLevelAtual < modos[modoAtual].TamanhoLevel(LevelConstruido))
        {
            LayoutBloco layoutEscolhido;
            if (espacamento <= 0)
                layoutEscolhido = modos[modoAtual].EscolherLayout(LevelConstruido, false, false);
            else
            {
                layoutEscolhido = modos[modoAtual].EscolherLayout(LevelConstruido, true, false);
                espacamento--;
            }

            tamanhoLevelAtual++;
            return layoutEscolhido;
        }              
        else
        {
            // This runs before the caller instantiates the block, so the crystal spacing chosen
            // for that block already uses the new LevelConstruido.
            ProximoLevelConstrucao();
            return modos[modoAtual].EscolherLayout(LevelConstruido, false, true);
        }
    }
    void ProximoLevelConstrucao()
    {
        LevelConstruido++;
        espacamento = 2; // Toda vez que aumenta de level, deixa 2 blocos separados
        tamanhoLevelAtual = 0; // Volta o tamanho atual do level para 0
    }

    void IniciarLevel(int novoLevel)
    {
        LevelConstruido = novoLevel;
        modos[modoAtual].Inicializar();
        Jogador.main.velocidadeInicial = modos[modoAtual].velocidadeInicial;
        Jogador.main.aceleracao = modos[modoAtual].aceleracao;
        espacamentoCristais = 10;
        espacamento = 6;
        tamanhoLevelAtual = 0;
    }
    public void ReiniciarPosicoes()
    {
        // Tira todos os objetos do screenshot, menos os de UI
        Jogador.main.transform.position += new Vector3(0, 0, -100000);
        foreach (Transform child in mapa)
        {
            child.position += new Vector3(0, 0, -100000);
        }            

        // Remove rastros deixados no screenshot passado
        TrailRenderer[] rastros = (TrailRenderer[])FindObjectsOfType(typeof(TrailRenderer));
        foreach (TrailRenderer rastro in rastros)
        {
            // Trail points are moved by the same offset. Otherwise a trail would stretch from its
            // old points to the shifted objects.
            for (int i = 0; i < rastro.positionCount; i++)
            {
                rastro.SetPosition(i, rastro.GetPosition(i) + new Vector3(0, 0, -100000));
            }
        }
    }

    // Save / Load de Jogo
    void SalvarDados()
    {
        dados.cristais = cristalTotal;
        dados.recordeDistancia = recorde;
        dados.recordeCristais = RecordeCristais;
        dados.Salvar();
    }
    void CarregarDados()
    {
        if (dados.Carregar())
        {
            // Atualizar dados dos modos de jogo
            for (int i = 0; i < modosDeJogo; i++)
            {
                modos[i].CarregarDados();
            }

            // Atualiza dados globais e dados do jogo
            cristalTotal = dados.cristais;
            RecordeCristais = dados.recordeCristais;
            for (int i = 0; i < dados.recordeDistancia.Length; i++)
            {
                recorde[i] = dados.recordeDistancia[i];
            }
        }
    }
}
