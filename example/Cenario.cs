// The host's part, which Unity does for the game: builds in code the scene that the scripts expect
// (blank placeholders for art), runs frames on the stand-in's Cena, and delivers the player's touches
// and button presses as typed commands. The tests build their scene here too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the handles of the scene that Montar builds. Executar plays one text command against that
/// scene, and Estado reads it back as the lines a player would see.
/// </summary>
public class Cenario
{
    /// <summary>
    /// One frame lasts 1/60 s. Rodar turns seconds into a whole number of such frames, and each
    /// command that is not rodar ends with exactly one of them.
    /// </summary>
    public const float Quadro = 1 / 60f;
    /// <summary>
    /// The camera's resting place. Estado prints the camera's offset from it, so a still camera
    /// reads 0.00 0.00 0.00 and any shake shows as a non-zero offset.
    /// </summary>
    public static readonly Vector3 posicaoCamera = new Vector3(0, 3, -6);

    public Transform mapa;
    public ControleDeLoja loja;
    public Bloco prefabBloco;
    /// <summary>
    /// The block picked by the bloco command. The direita, esquerda, arrastar and soltar commands
    /// act on it, and a later bloco command deselects it before picking another.
    /// </summary>
    public Bloco selecionado;
    /// <summary>
    /// The inactive root that holds every template: the block, its objects, the windows, the
    /// countdown and the shop button.
    /// </summary>
    Transform prefabs;

    /// <summary>
    /// Clears any earlier scene first. It then builds the templates and the modes, wires every
    /// field of the scene roots while those roots are still inactive, and only then activates them,
    /// so each Awake finds its fields already set.
    /// </summary>
    public static Cenario Montar()
    {
        Cena.Limpar();
        var c = new Cenario();
        // Prefabs stay under an inactive root, out of the scene, as Unity keeps prefab assets.
        c.prefabs = Objeto("Prefabs", null).transform;

        c.prefabBloco = Filho<Bloco>("Bloco", c.prefabs);
        c.prefabBloco.gameObject.AddComponent<Animator>();
        c.prefabBloco.gameObject.AddComponent<Collider>().size = new Vector3(3, 1, 6);
        MeshRenderer malha = Filho<MeshRenderer>("Mesh", Objeto("Pivo", c.prefabBloco.transform).transform);
        var borda = new Texture2D { name = "borda" };
        malha.sharedMaterials = new[] { new Material(), new Material { mainTexture = borda } };
        // Sets two non-public Bloco fields by name through reflection. If either name does not
        // exist, GetField returns null and the SetValue call throws.
        foreach (var (campo, textura) in new[] { ("texturaBorda", borda), ("texturaBordaSelecionada", new Texture2D { name = "borda selecionada" }) })
            typeof(Bloco).GetField(campo, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c.prefabBloco, textura);
        Obstaculo obstaculo = Filho<Obstaculo>("Obstaculo", c.prefabs);
        obstaculo.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material() };
        obstaculo.gameObject.AddComponent<Collider>();
        Item cristal = Filho<Item>("Cristal", c.prefabs);
        cristal.gameObject.AddComponent<Collider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        // These indexes are the digits of the layouts: 0 leaves a cell empty, 1 places the
        // obstacle and 2 places the crystal.
        c.prefabBloco.objetos = new[] { null, obstaculo.gameObject, cristal.gameObject };

        // Rows run from the far end to the near one; 1 is an obstacle, 2 a crystal.
        LayoutBloco espaco = c.Layout("000", "000", "000", "000", "000", "000");
        // A row of three crystals across the whole block.
        LayoutBloco checkpoint = c.Layout("000", "000", "222", "000", "000", "000");
        // ModoDeJogo.EscolherLayout draws from the first min(level + 2, 4) of these. Level 0
        // therefore sees the first two, and level 2 and above see all four.
        LayoutBloco[] layouts =
        {
            c.Layout("100", "000", "000", "000", "020", "020"),
            c.Layout("001", "000", "020", "020", "000", "000"),
            c.Layout("000", "010", "000", "200", "200", "000"),
            c.Layout("000", "101", "000", "020", "000", "000"),
        };
        // Three modes that differ by their index i. Mode 1, for example, starts at speed 9 and its
        // platform gradient runs from (0.2, 0.6, 1) to (1, 0.5, 0.2).
        string[] nomes = { "Classico", "Noturno", "Deserto" };
        ModoDeJogo[] modos = new ModoDeJogo[nomes.Length];
        for (int i = 0; i < modos.Length; i++)
        {
            modos[i] = ScriptableObject.CreateInstance<ModoDeJogo>();
            modos[i].name = nomes[i];
            modos[i].id = i;
            modos[i].leaderboardID = "placar_" + i;
            modos[i].fundo = Objeto("Fundo " + nomes[i], c.prefabs);
            modos[i].gradientePlataformas = Gradiente(new Color(0.2f, 0.4f + 0.2f * i, 1), new Color(1, 0.5f, 0.2f * i));
            modos[i].gradienteObstaculos = Gradiente(Color.red, new Color(0.3f * i, 0, 0));
            modos[i].distanciaGradiente = 20;
            modos[i].velocidadeInicial = 8 + i;
            modos[i].aceleracao = 0.2f;
            // Level 0 has 10 blocks and level 1 has 12. Level 2 and every level after it have 15,
            // because DaTabela clamps the level to the table's last entry.
            modos[i].tabelaTamanhoLevel = new[] { 10, 12, 15 };
            modos[i].tabelaEspacamentoCristais = new[] { 3, 4, 5 };
            modos[i].layoutEspaco = espaco;
            modos[i].layoutCheckpoint = checkpoint;
            modos[i].layouts = layouts;
        }

        var raizes = new List<GameObject>();
        c.mapa = Raiz(raizes, "Mapa").transform;
        Transform cameraFundo = Raiz(raizes, "Camera Fundo").transform;
        // The camera is placed at posicaoCamera, so the offset that Estado reports starts at zero.
        GameObject camera = Raiz(raizes, "Camera");
        camera.transform.localPosition = posicaoCamera;
        camera.AddComponent<ControleDeCamera>();
        GameObject jogador = Raiz(raizes, "Jogador");
        jogador.AddComponent<Jogador>();
        // A 0.5 × 1 × 0.5 box raised by 0.5 so that its bottom sits at the player's own height.
        // Crystals and obstacles are hit by overlapping this box.
        jogador.AddComponent<Collider>().size = new Vector3(0.5f, 1, 0.5f);
        jogador.GetComponent<Collider>().center = new Vector3(0, 0.5f, 0);
        jogador.AddComponent<TrailRenderer>();
        GameObject interfaceDeJogo = Raiz(raizes, "Interface", true);

        // GameManager.Awake takes ControleDeDados from its own object and needs its fields set.
        GameObject objetoJogo = Raiz(raizes, "GameManager");
        objetoJogo.AddComponent<ControleDeDados>();
        GameManager jogo = objetoJogo.AddComponent<GameManager>();
        jogo.modos = modos;
        jogo.tabelaCustoReviver = new[] { 1, 2, 3 };
        jogo.textoCristais = Filho<TextMeshProUGUI>("Cristais", interfaceDeJogo.transform);
        jogo.textoLevel = Filho<TextMeshProUGUI>("Level", interfaceDeJogo.transform);
        jogo.textoDistancia = Filho<TextMeshProUGUI>("Distancia", interfaceDeJogo.transform);
        jogo.textoCheckpoint = Filho<Animator>("Checkpoint", interfaceDeJogo.transform);
        jogo.interfaceDeJogo = interfaceDeJogo;
        jogo.cameraFundo = cameraFundo;
        // Window templates. Instantiating one under GameManager names the copy "<name>(Clone)",
        // which is the name that Botao and Estado search for.
        jogo.prefabMenuPrincipal = Objeto("Menu Principal", c.prefabs, true);
        jogo.prefabTelaPause = Objeto("Pause", c.prefabs, true);
        jogo.prefabJanelaAnuncio = Objeto("Anuncio", c.prefabs, true);
        jogo.prefabJanelaFimDeJogo = c.JanelaFimDeJogo();
        // The countdown is built as a rect under the inactive prefabs root, so it stays asleep
        // until something clones it.
        Contagem contagem = Filho<Contagem>("Contagem", c.prefabs, true);
        contagem.contador = Filho<TextMeshProUGUI>("Texto", contagem.transform);
        jogo.prefabJanelaContagem = contagem.gameObject;

        c.loja = Raiz(raizes, "Loja", true).AddComponent<ControleDeLoja>();
        c.loja.textoTitulo = Filho<TextMeshProUGUI>("Titulo", c.loja.transform);
        c.loja.conteudo = Objeto("Conteudo", c.loja.transform).transform;
        c.loja.prefabBotao = c.BotaoItem();
        // Keys run on from primeiraChave. Skins get keys 0 to 3 at costs 0, 1, 30 and 1000, and
        // Rastros get keys 4 to 7 at costs 0, 40, 120 and 300.
        c.loja.secoes = new[] { Secao<SkinDeJogador>("Skins", 0, 0, 1, 30, 1000), Secao<SkinDeRastro>("Rastros", 4, 0, 40, 120, 300) };

        // Each root was built inactive, so this SetActive wakes it and gives its scripts, and
        // those below it, Awake and then OnEnable.
        foreach (GameObject raiz in raizes) raiz.SetActive(true);
        // The scene opens on the main menu.
        UnityEngine.Object.Instantiate(jogo.prefabMenuPrincipal, objetoJogo.transform);
        c.Rodar(2 * Quadro); // The first frame starts the scripts, the second the shop's buttons.
        return c;
    }

    /// <summary>
    /// Each string is one row and each character one column, read as the character minus '0'. For
    /// example, "020" becomes {0, 2, 0}.
    /// </summary>
    public LayoutBloco Layout(params string[] linhas)
    {
        var layout = ScriptableObject.CreateInstance<LayoutBloco>();
        layout.prefab = prefabBloco;
        layout.linha = linhas.Select(l => new LayoutBloco.Linha { coluna = l.Select(c => c - '0').ToArray() }).ToArray();
        return layout;
    }

    /// <summary>
    /// Estado reads this window by the paths "Distancia", "Recorde", "Progresso/Ponto de
    /// Destino/Icone" and "Progresso/Ponto Novo Recorde". Renaming any of these children breaks
    /// that report.
    /// </summary>
    GameObject JanelaFimDeJogo()
    {
        GameObject janela = Objeto("Fim de Jogo", prefabs, true);
        VisualizadorDeProgresso progresso = Filho<VisualizadorDeProgresso>("Progresso", janela.transform);
        progresso.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 20);
        progresso.coroa = Arte("coroa");
        progresso.coroaQuebrada = Arte("coroa quebrada");
        progresso.bandeira = Arte("bandeira");
        progresso.textoDistancia = Filho<TextMeshProUGUI>("Distancia", janela.transform);
        progresso.textoRecorde = Filho<TextMeshProUGUI>("Recorde", janela.transform);
        progresso.animatorPainel = Filho<Animator>("Painel Novo Recorde", janela.transform);
        foreach (string nome in new[] { "Ponto Atual", "Linha de Progresso", "Ponto Novo Recorde" }) Objeto(nome, progresso.transform);
        Image destino = Filho<Image>("Ponto de Destino", progresso.transform);
        // The destination icon starts out with the coroa sprite. Estado prints the sprite's name,
        // so the report shows which sprite the game later puts there.
        Filho<Image>("Icone", destino.transform).sprite = progresso.coroa;
        return janela;
    }

    /// <summary>
    /// A shop button template. The marker has its own Button, and the equipar command checks
    /// whether that button is interactable before it equips.
    /// </summary>
    BotaoItemLoja BotaoItem()
    {
        BotaoItemLoja botao = Filho<BotaoItemLoja>("Botao Item", prefabs, true);
        botao.botao = botao.gameObject.AddComponent<Button>();
        botao.icone = Filho<Image>("Icone", botao.transform);
        botao.fundoBloqueio = Filho<Image>("Fundo Bloqueio", botao.transform);
        botao.iconeBloqueio = Filho<Image>("Icone Bloqueio", botao.fundoBloqueio.transform);
        botao.marcador = Filho<Image>("Marcador", botao.transform);
        botao.botaoMarcador = botao.marcador.gameObject.AddComponent<Button>();
        botao.desmarcado = Arte("desmarcado");
        botao.marcado = Arte("marcado");
        botao.bloqueado = Arte("bloqueado");
        botao.desbloqueado = Arte("desbloqueado");
        return botao;
    }

    /// <summary>
    /// Creates one item of type T for each cost. The name is "&lt;section&gt; &lt;i&gt;" and the
    /// key is primeiraChave + i; Estado prints that name, and each icon is a sprite of the same
    /// name.
    /// </summary>
    static SecaoLoja Secao<T>(string nome, int primeiraChave, params int[] custos) where T : ItemDaLoja, new()
    {
        var secao = ScriptableObject.CreateInstance<SecaoLoja>();
        secao.nome = nome;
        secao.itens = custos.Select((custo, i) =>
        {
            var item = ScriptableObject.CreateInstance<T>();
            item.name = nome + " " + i;
            item.chave = primeiraChave + i;
            item.custo = custo;
            item.icone = Arte(item.name);
            return (ItemDaLoja)item;
        }).ToArray();
        return secao;
    }

    /// <summary>A stat bar with a value and a best, run until it has filled.</summary>
    public BarraDeEstatistica Barra(float valor, float total)
    {
        BarraDeEstatistica barra = Filho<BarraDeEstatistica>("Barra", null, true);
        barra.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 20);
        Objeto("Ponto", barra.transform);
        Objeto("Linha", barra.transform);
        barra.duracao = 1;
        barra.valor = valor;
        barra.total = total;
        barra.textoValorAbsoluto = Filho<TextMeshProUGUI>("Valor", barra.transform);
        barra.textoValorPorcentagem = Filho<TextMeshProUGUI>("Porcentagem", barra.transform);
        barra.textoValorTotal = Filho<TextMeshProUGUI>("Total", barra.transform);
        barra.animatorPainel = Filho<Animator>("Painel", barra.transform);
        // Two marks on the bar: one at 0, flagged as the initial mark, and one at 50. Each mark
        // has its own icon and text.
        barra.pontos = new[] { (0f, true), (50f, false) }.Select(p =>
        {
            Image icone = Filho<Image>("Marco", barra.transform);
            icone.sprite = Arte("marco");
            return new BarraDeEstatistica.Ponto
            {
                posicao = p.Item1, marcoInicial = p.Item2, rect = icone.GetComponent<RectTransform>(), icone = icone,
                texto = Filho<TextMeshProUGUI>("Texto", icone.transform), spriteOriginal = icone.sprite, spriteUltrapassado = Arte("marco ultrapassado"),
            };
        }).ToArray();
        barra.gameObject.SetActive(true);
        Rodar(barra.duracao + Quadro);
        return barra;
    }

    /// <summary>
    /// Runs round(segundos × 60) frames. For example, 0.5 s gives 30 frames, while 0.008 s gives
    /// round(0.48) = 0 frames, as does any negative value. Math.Round sends exact halves to the
    /// even number.
    /// </summary>
    public void Rodar(float segundos)
    {
        for (int i = 0; i < Math.Round(segundos / Quadro); i++) Cena.RodarQuadro(Quadro);
    }

    /// <summary>
    /// Lists the blocks in mapa's child order. The bloco command picks a block by its index in this
    /// list.
    /// </summary>
    public List<Bloco> Blocos() => mapa.Cast<Transform>().Select(t => t.GetComponent<Bloco>()).ToList();
    public List<BotaoItemLoja> Botoes() => loja.conteudo.Cast<Transform>().Select(t => t.GetComponent<BotaoItemLoja>()).ToList();

    // A window's button, there only while its window is open: closes the window and calls the game.
    string Botao(Action acao, params string[] janelas)
    {
        // The predicate uses Unity's bool conversion, so a name that matches no window, or a
        // destroyed window, is skipped.
        Transform janela = janelas.Select(j => GameManager.main.transform.Find(j + "(Clone)")).FirstOrDefault(j => j);
        if (!janela) return "não há a janela " + string.Join(" nem ", janelas);
        UnityEngine.Object.Destroy(janela.gameObject);
        acao();
        return null;
    }

    /// <summary>Runs one command, then a frame, and tells what a player would see.</summary>
    public string Executar(string linha)
    {
        string[] p = linha.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return "";
        // Each word after the command is read as an invariant-culture number. A word that does not
        // parse becomes null in its slot.
        var n = p.Skip(1).Select(x => float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : (float?)null).ToList();
        // The number of leading numbers each command needs. For example, "bloco x" gives [null]
        // and "rodar" gives an empty list, so both are answered with "falta um número".
        int comNumeros = new[] { "barra" }.Contains(p[0]) ? 2 : new[] { "rodar", "modo", "bloco", "arrastar", "secao", "item" }.Contains(p[0]) ? 1 : 0;
        if (n.Count < comNumeros || n.Take(comNumeros).Contains(null)) return "falta um número: " + linha;
        GameManager jogo = GameManager.main;
        string recusa = null;
        switch (p[0])
        {
            case "jogar": recusa = Botao(jogo.NovoJogo, "Menu Principal"); break;
            case "pausar": jogo.PausarJogo(); break;
            case "continuar": recusa = Botao(jogo.DespausarJogo, "Pause"); break;
            case "reviver": recusa = Botao(jogo.RecomecarJogo, "Anuncio"); break;
            case "encerrar": recusa = Botao(jogo.FimDeJogo, "Anuncio"); break;
            case "menu": recusa = Botao(jogo.MenuPrincipal, "Fim de Jogo", "Pause"); break;
            // The cast truncates, so "modo 1.7" selects mode 1.
            case "modo": jogo.DefinirModoDeJogo((int)n[0]); break;
            case "reiniciar": jogo.ReiniciarPosicoes(); break;
            case "limpar": ControleDeDados.main.LimparDados(); break;
            case "rodar": Rodar(n[0].Value); return Estado();
            case "bloco":
                // The range is checked before truncation. With three blocks, "bloco 2.5" passes
                // the check and picks block 2.
                if (n[0] < 0 || n[0] >= mapa.childCount) return "não há o bloco " + n[0];
                selecionado?.DeselecionarBloco();
                selecionado = Blocos()[(int)n[0]];
                // The block is selected at the current mouse position. arrastar then moves that
                // same position along x by its number.
                selecionado.SelecionarBloco(Input.mousePosition);
                break;
            case "direita": case "esquerda": case "arrastar": case "soltar":
                if (!selecionado) return "nenhum bloco selecionado";
                if (p[0] == "direita") selecionado.MoverParaDireita();
                if (p[0] == "esquerda") selecionado.MoverParaEsquerda();
                if (p[0] == "arrastar") Input.mousePosition += new Vector3(n[0].Value, 0, 0);
                if (p[0] == "soltar") selecionado.DeselecionarBloco();
                break;
            case "secao":
                if (n[0] < 0 || n[0] >= loja.secoes.Length) return "não há a seção " + n[0];
                loja.MostrarSecao((int)n[0]);
                break;
            case "item":
                if (n[0] < 0 || n[0] >= Botoes().Count) return "não há o item " + n[0];
                Botoes()[(int)n[0]].SelecionarItem();
                break;
            case "comprar": case "equipar":
                if (!loja.itemSelecionado) return "nenhum item selecionado";
                if (p[0] == "comprar") loja.ComprarItem();
                else if (loja.itemSelecionado.botaoMarcador.interactable) loja.itemSelecionado.EquiparItem();
                else return "o item não pode ser equipado";
                break;
            case "barra":
                // Builds a fresh bar for these two numbers, reads it, and destroys it, so no bar
                // stays in the scene afterwards.
                BarraDeEstatistica barra = Barra(n[0].Value, n[1].Value);
                string texto = $"barra: {barra.textoValorAbsoluto.text} | {barra.textoValorPorcentagem.text} | {barra.textoValorTotal.text} | painel "
                    + (barra.animatorPainel.bools.GetValueOrDefault("Ligado") ? "ligado" : "desligado")
                    + string.Concat(barra.pontos.Select(m => $" | marco {m.texto.text}: {m.icone.sprite.name}"));
                UnityEngine.Object.Destroy(barra.gameObject);
                return texto;
            default: return "comando desconhecido: " + p[0];
        }
        if (recusa != null) return recusa;
        Cena.RodarQuadro(Quadro);
        return Estado();
    }

    /// <summary>
    /// Returns seven lines, plus an eighth line when the end-of-game window is open. Nothing in the
    /// scene is changed by reading it.
    /// </summary>
    public string Estado()
    {
        GameManager jogo = GameManager.main;
        Jogador jogador = Jogador.main;
        Vector3 tremor = ControleDeCamera.main.transform.localPosition - posicaoCamera;
        var s = new StringBuilder();
        s.AppendLine($"cristais {jogo.textoCristais.text} | level {jogo.textoLevel.text} | distancia {jogo.textoDistancia.text}");
        s.AppendLine($"tempo {(Time.timeScale == 0 ? "parado" : "correndo")} | jogador z {jogador.transform.position.z:0.0} {(jogador.vivo ? "vivo" : "não vivo")}");
        // Each block's x is rounded to a whole number, in mapa's child order, which shows the
        // route each block sits on.
        s.AppendLine("blocos nas rotas: " + string.Join(" ", Blocos().Select(b => Mathf.RoundToInt(b.transform.position.x))));
        // Adds the windows open under GameManager to an active countdown found anywhere in the
        // scene. When no countdown is active, GameObject.Find gives null and the filter drops it.
        var janelas = jogo.transform.Cast<Transform>().Select(t => t.gameObject).Append(GameObject.Find("Contagem(Clone)")).Where(g => g);
        s.AppendLine("janelas: " + string.Join(", ", janelas.Select(g => g.name)));
        Transform fim = jogo.transform.Find("Fim de Jogo(Clone)");
        if (fim)
            s.AppendLine($"fim de jogo: {fim.Find("Distancia").GetComponent<TextMeshProUGUI>().text}{fim.Find("Recorde").GetComponent<TextMeshProUGUI>().text} m"
                + $" | destino {fim.Find("Progresso/Ponto de Destino/Icone").GetComponent<Image>().sprite.name}"
                + (fim.Find("Progresso/Ponto Novo Recorde").gameObject.activeSelf ? " | novo recorde" : ""));
        s.AppendLine($"camera: {tremor.x:0.00} {tremor.y:0.00} {tremor.z:0.00}");
        s.Append($"loja {loja.textoTitulo.text}: {string.Join(" ", Botoes().Select(b => b.item.name + "=" + b.estado))} | cristais {ControleDeDados.main.cristais}");
        return s.ToString();
    }

    static GameObject Raiz(List<GameObject> raizes, string nome, bool rect = false)
    {
        GameObject g = Objeto(nome, null, rect);
        raizes.Add(g);
        return g;
    }

    // A scene root is built inactive, so that no script wakes before its fields are set.
    static GameObject Objeto(string nome, Transform pai, bool rect = false)
    {
        // A child gets a RectTransform when rect is asked for or when its parent is a
        // RectTransform, so everything below a UI root is a rect as well.
        GameObject g = rect || pai is RectTransform ? new GameObject(nome, typeof(RectTransform)) : new GameObject(nome);
        // SetParent keeps the object's world position, which is the parent's position at this
        // point, since a new object starts at the origin.
        if (pai) g.transform.SetParent(pai);
        else g.SetActive(false);
        return g;
    }

    static T Filho<T>(string nome, Transform pai, bool rect = false) where T : Component => Objeto(nome, pai, rect).AddComponent<T>();

    static Sprite Arte(string nome) => new Sprite { name = nome };

    /// <summary>
    /// A two-key gradient with the first colour at 0 and the second at 1.
    /// </summary>
    static Gradient Gradiente(Color de, Color para) =>
        new Gradient { colorKeys = new[] { new GradientColorKey(de, 0), new GradientColorKey(para, 1) } };
}
