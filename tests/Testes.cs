/*
 * Runs the game's scripts under xUnit without Unity. Each scene test derives from TesteDeCena,
 * whose constructor gives it a fresh save folder, resets the static Social stub and builds a scene
 * with Cenario.Montar. A test drives that scene with text commands through cena.Executar and moves
 * time forward with cena.Rodar, or one frame at a time with RodarAte. It then reads the results
 * from the GameManager, Jogador and ControleDeDados singletons, the save file and named window
 * clones. ObstaculosNoMeio and Bater force a crash by replacing the current mode's layouts, and
 * some tests put the old layouts back afterward.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using UnityEngine;
using Xunit;
using Estado = BotaoItemLoja.Estado;

// The scripts keep singletons in statics: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own save folder and a fresh scene, built by the example's own code.</summary>
public abstract class TesteDeCena
{
    protected readonly Cenario cena;
    protected GameManager jogo => GameManager.main;
    protected Jogador jogador => Jogador.main;
    protected ModoDeJogo modo => jogo.modos[jogo.modoAtual];
    protected ControleDeDados dados => ControleDeDados.main;
    /// <summary>
    /// The file that ControleDeDados saves to; Salvo and the data tests read it directly.
    /// </summary>
    protected string arquivo => Application.persistentDataPath + "/playerData.dat";

    protected TesteDeCena()
    {
        // The folder and the sign-out are set before Montar, so a scene that reads or writes saves
        // while it is built uses this test's empty folder.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        // Social is static in the stub, so without this reset the sign-in and the reported scores
        // of one test would carry into the next.
        Social.localUser.authenticated = false;
        Social.placares.Clear();
        cena = Cenario.Montar();
    }

    // The menu's play button, then the countdown
    protected void Jogar()
    {
        cena.Executar("jogar");
        // Four seconds cover the countdown, whose texts 3, 2, 1 and GO! each last one second of
        // Rodar.
        cena.Rodar(4);
    }

    protected void RodarAte(Func<bool> condicao)
    {
        for (int quadro = 0; !condicao(); quadro++)
        {
            // Caps the wait at 6000 frames of Cenario.Quadro, so a condition that never comes
            // fails the test instead of hanging it.
            Assert.True(quadro < 6000, "the condition never came");
            Cena.RodarQuadro(Cenario.Quadro);
        }
    }

    // From now on new blocks have an obstacle in the player's lane
    protected void ObstaculosNoMeio() => modo.layouts = new[] { cena.Layout("000", "010", "000", "000", "000", "000") };

    // Runs until the game stops after the crash
    protected void Bater()
    {
        ObstaculosNoMeio();
        // A stopped clock is the sign that the crash has been handled. The layouts stay replaced
        // afterward, so every later block also blocks the middle lane unless a test restores them.
        RodarAte(() => Time.timeScale == 0);
    }

    /// <summary>
    /// Spawned windows are clones under the GameManager's transform, hence the suffix; the tests
    /// expect null when a window is not open.
    /// </summary>
    protected Transform Janela(string nome) => jogo.transform.Find(nome + "(Clone)");
    /// <summary>
    /// Parses the file again on each read, so it always shows the latest save.
    /// </summary>
    protected JsonElement Salvo => JsonDocument.Parse(File.ReadAllText(arquivo)).RootElement;
}

public class TestesDaCorrida : TesteDeCena
{
    [Fact]
    public void NovoJogoEncheOMapaEContaAntesDeComecar()
    {
        cena.Executar("jogar");

        // Right after jogar the map is full: six empty blocks, then four drawn from the first two
        // layouts, then the checkpoint at index 10, with no two neighbors among indexes 6 to 9
        // sharing a layout.
        var blocos = cena.Blocos();
        Assert.Equal(GameManager.quantidadeMaximaDeBlocos, blocos.Count);
        Assert.All(blocos.Take(6), b => Assert.Same(modo.layoutEspaco, b.layout));
        Assert.All(blocos.Skip(6).Take(4), b => Assert.Contains(b.layout, modo.layouts.Take(2)));
        Assert.Same(modo.layoutCheckpoint, blocos[10].layout);
        for (int i = 6; i < 9; i++) Assert.NotSame(blocos[i].layout, blocos[i + 1].layout);

        var contador = GameObject.Find("Contagem(Clone)").GetComponent<Contagem>().contador;
        // The clock stays at 0 throughout the countdown and only returns to 1 after GO!.
        foreach (string texto in new[] { "3", "2", "1", "GO!" })
        {
            Assert.Equal(texto, contador.text);
            Assert.Equal(0, Time.timeScale);
            cena.Rodar(1);
        }
        Assert.Equal(1, Time.timeScale);
        Assert.False(jogador.paralizado);
        Assert.Null(GameObject.Find("Contagem(Clone)"));
    }

    [Fact]
    public void ModoUsaOUltimoValorDaTabelaENaoRepeteLayout()
    {
        // Level 9 lies past the tables, so these values come from their last entries.
        Assert.Equal(15, modo.TamanhoLevel(9));
        Assert.Equal(5, modo.EspacamentoCristais(9));
        LayoutBloco anterior = null;
        for (int i = 0; i < 40; i++)
        {
            // Forty draws in a row, each checked against the one before it.
            LayoutBloco layout = modo.EscolherLayout(9, false, false);
            Assert.NotSame(anterior, layout);
            anterior = layout;
        }
    }

    [Fact]
    public void CorrerContaADistanciaESubstituiBlocosColoridos()
    {
        // A spacing of 1 puts crystals in every other block, which the check at the end relies on.
        modo.tabelaEspacamentoCristais = new[] { 1 };
        cena.Executar("jogar");
        var blocos = cena.Blocos();
        for (int i = 0; i < blocos.Count; i++)
        {
            // Expected tint: the gradient at i / distanciaGradiente, with odd blocks darkened to
            // 60% and alpha kept. For example, block 3 gets Evaluate(3 / distanciaGradiente)
            // multiplied by (0.6, 0.6, 0.6, 1).
            Color cor = modo.gradientePlataformas.Evaluate(i / (float)modo.distanciaGradiente);
            if (i % 2 == 1) cor *= new Color(0.6f, 0.6f, 0.6f, 1);
            Assert.Equal(cor, blocos[i].transform.Find("Pivo/Mesh").GetComponent<MeshRenderer>().material.color);
        }

        cena.Rodar(4);
        // Waits until the second block no longer exists, which is when its implicit bool becomes
        // false.
        RodarAte(() => !blocos[1]);
        Assert.Equal((int)jogador.transform.position.z, jogo.Distancia);
        // A block is only removed once the player is at least distanciaMaximaDoJogador past it.
        Assert.True(jogador.transform.position.z >= blocos[1].transform.position.z + Bloco.distanciaMaximaDoJogador);
        var agora = cena.Blocos();
        Assert.Equal(GameManager.quantidadeMaximaDeBlocos, agora.Count);
        // Index 10 now holds a newly spawned block, 12 units ahead of the old index 10, and it has
        // received the Surgir trigger.
        Assert.Equal(blocos[10].transform.position.z + 12, agora[10].transform.position.z);
        Assert.Contains("Surgir", agora[10].GetComponent<Animator>().gatilhos);

        // Crystals only in the blocks that the spacing picks: the 11th, then every other one
        cena.Rodar(Cenario.Quadro);
        Assert.Equal(new[] { true, false, true }, agora.Skip(8).Select(b => b.gerarItens));
        // Every Item under a block's Pivo is active exactly when that block has gerarItens set.
        foreach (Bloco bloco in agora)
            foreach (Transform objeto in bloco.transform.Find("Pivo"))
                if (objeto.GetComponent<Item>()) Assert.Equal(bloco.gerarItens, objeto.gameObject.activeSelf);
    }

    [Fact]
    public void BlocoSelecionadoMudaDeRotaEArrastaAteAsBordas()
    {
        Jogar();
        Bloco bloco = cena.Blocos()[10];
        Material borda = bloco.transform.Find("Pivo/Mesh").GetComponent<MeshRenderer>().materials[1];
        Texture texturaBorda = borda.mainTexture;

        // The block has not been selected yet, so this move leaves it at x 0.
        bloco.MoverParaDireita();
        cena.Rodar(0.5f);
        Assert.Equal(0, bloco.transform.position.x, 3);

        // Selecting the block swaps the texture of its second material, the border, and soltar
        // later puts the same texture object back.
        cena.Executar("bloco 10");
        Assert.NotSame(texturaBorda, borda.mainTexture);
        // After each half second the block's x is checked. It never leaves -1..1: a second direita
        // stays at 1, and so does a drag of 1000.
        foreach (var (comando, rota) in new[] { ("direita", 1), ("direita", 1), ("esquerda", 0), ("esquerda", -1), ("esquerda", -1),
            ("arrastar 50", 0), ("arrastar 100", 1), ("arrastar 1000", 1), ("arrastar -100", 0) })
        {
            cena.Executar(comando);
            cena.Rodar(0.5f);
            Assert.Equal(rota, bloco.transform.position.x, 2);
        }
        cena.Executar("soltar");
        Assert.Same(texturaBorda, borda.mainTexture);
    }

    [Fact]
    public void CristalSomaEObstaculoMataComOfertaOuFim()
    {
        Jogar();
        // By z 52 exactly one crystal has been picked up.
        RodarAte(() => jogador.transform.position.z > 52);
        Assert.Equal(1, jogo.Cristais);

        ObstaculosNoMeio();
        // At the moment of death the camera is away from its rest position and no offer is shown
        // yet. Both change once the game stops.
        RodarAte(() => !jogador.vivo);
        Assert.NotEqual(Cenario.posicaoCamera, ControleDeCamera.main.transform.localPosition);
        Assert.Null(Janela("Anuncio"));
        Bater();
        Assert.Equal(Cenario.posicaoCamera, ControleDeCamera.main.transform.localPosition);
        Assert.NotNull(Janela("Anuncio"));

        // The main camera, disabled and enabled again, stays
        ControleDeCamera.main.gameObject.SetActive(false);
        ControleDeCamera.main.gameObject.SetActive(true);
        // Its implicit bool stays true, so ControleDeCamera.main still refers to a live object
        // after the disable and enable.
        Assert.True(ControleDeCamera.main);

        // The first revive is free; the next costs 2, more than the crystals left
        cena.Executar("reviver");
        // With no crystals, the second crash, which costs 2, skips the offer and goes straight to
        // Fim de Jogo.
        jogo.Cristais = 0;
        cena.Rodar(4);
        Bater();
        Assert.Null(Janela("Anuncio"));
        Assert.NotNull(Janela("Fim de Jogo"));
    }

    [Fact]
    public void BlocoDeCheckpointSobeOLevel()
    {
        Jogar();
        RodarAte(() => jogo.LevelJogador == 1);
        // The level goes up between z 47.75 and 48.
        Assert.InRange(jogador.transform.position.z, 47.75f, 48);
        Assert.Equal(1, jogo.checkpoint);
        Assert.Equal("1", jogo.textoLevel.text);
        Assert.Contains("Checkpoint", jogo.textoCheckpoint.gatilhos);
    }

    [Fact]
    public void ReviverCobraEVoltaAoCheckpoint()
    {
        Jogar();
        RodarAte(() => jogo.LevelJogador == 1);
        int distanciaCheckpoint = jogo.Distancia;
        float velocidadeCheckpoint = jogador.velocidade;
        Bater();
        // The chained assignment sets both the game's crystals and the expected balance to 20.
        int cristais = jogo.Cristais = 20;
        // The table is { 1, 2, 3 }: the first revive is free, then entries 1, 2 and the last again
        foreach (int custo in new[] { 0, 2, 3, 3 })
        {
            Assert.Equal(custo, jogo.custoReviver);
            cena.Executar("reviver");
            // The running balance goes 20, 20, 18, 15, 12. Each revive also puts back the
            // checkpoint's distance, speed, level and full map.
            Assert.Equal(cristais -= custo, jogo.Cristais);
            Assert.Equal(distanciaCheckpoint, jogo.Distancia);
            Assert.Equal(velocidadeCheckpoint, jogador.velocidade);
            Assert.Equal(1, jogo.LevelConstruido);
            Assert.Equal(GameManager.quantidadeMaximaDeBlocos, cena.Blocos().Count);
            Assert.True(jogador.vivo);
            cena.Rodar(4);
            Bater();
        }

        jogo.Cristais = 2;
        // Two crystals are below the cost of 3, so the revive is refused, the run ends and the
        // checkpoint returns to 0.
        cena.Executar("reviver");
        Assert.NotNull(Janela("Fim de Jogo"));
        Assert.Equal(0, jogo.checkpoint);

        // A new run's checkpoint holds the mode's speed, not the last run's
        cena.Executar("menu");
        Jogar();
        Bater();
        cena.Executar("reviver");
        Assert.Equal(modo.velocidadeInicial, jogador.velocidade);
    }

    [Fact]
    public void PausarParaOTempoSoDuranteACorrida()
    {
        // Outside a run, pausing opens no window.
        cena.Executar("pausar");
        Assert.Null(Janela("Pause"));

        Jogar();
        cena.Executar("pausar");
        // A second pause adds no second window: the GameManager keeps a single child.
        cena.Executar("pausar");
        Assert.Equal(0, Time.timeScale);
        Assert.Single(jogo.transform.Cast<Transform>());
        float z = jogador.transform.position.z;
        // With the clock at 0, a simulated second does not move the player.
        cena.Rodar(1);
        Assert.Equal(z, jogador.transform.position.z);

        // Continuing runs the countdown again before the clock is restored.
        cena.Executar("continuar");
        Assert.NotNull(GameObject.Find("Contagem(Clone)"));
        Assert.Equal(0, Time.timeScale);
        cena.Rodar(4);
        Assert.Equal(1, Time.timeScale);
        Assert.False(jogador.paralizado);
    }

    [Fact]
    public void MenuPrincipalLimpaOMapaEModoTrocaOFundo()
    {
        Jogar();
        cena.Rodar(1);
        cena.Executar("pausar");
        // Going to the menu removes every block, puts the player back at the origin and marks it
        // not alive.
        cena.Executar("menu");
        Assert.Empty(cena.Blocos());
        Assert.Equal(Vector3.zero, jogador.transform.position);
        Assert.False(jogador.vivo);
        Assert.NotNull(Janela("Menu Principal"));

        cena.Executar("modo 2");
        // Mode 2 leaves exactly one background under the camera.
        Assert.Equal("Fundo Deserto(Clone)", jogo.cameraFundo.Cast<Transform>().Single().name);
    }

    [Fact]
    public void ReiniciarPosicoesDeslocaJogadorBlocosERastros()
    {
        Jogar();
        cena.Rodar(1);
        TrailRenderer rastro = jogador.GetComponent<TrailRenderer>();
        // Snapshot, in a fixed order: every block's z, then the player's z, then every trail
        // point's z.
        Func<float[]> posicoes = () => cena.Blocos().Select(b => b.transform.position.z).Append(jogador.transform.position.z)
            .Concat(Enumerable.Range(0, rastro.positionCount).Select(i => rastro.GetPosition(i).z)).ToArray();
        float[] antes = posicoes();
        Assert.True(rastro.positionCount > 1);

        jogo.ReiniciarPosicoes();
        // Zip pairs the before and after values in that order, and each must be 100000 lower
        // within 0.01.
        Assert.All(antes.Zip(posicoes()), p => Assert.Equal(p.First - 100000, p.Second, 0.01f));
    }
}

public class TestesDoFimDeJogo : TesteDeCena
{
    [Fact]
    public void FimDeJogoGuardaRecordesSoQuandoBatidos()
    {
        // Only a signed-in user's scores reach Social.placares.
        Social.localUser.authenticated = true;
        Jogar();
        RodarAte(() => jogo.LevelJogador == 1);
        Bater();
        jogo.Cristais = 4;
        cena.Executar("encerrar");
        int distancia = jogo.Distancia;
        Assert.Equal(distancia, jogo.Recorde);
        Assert.Equal(4, jogo.RecordeCristais);
        // Mode 0's distance record goes to the board placar_0 and is saved in recordes[0].
        Assert.Equal((distancia, "placar_0"), Social.placares.Single());
        Assert.Equal(distancia, Salvo.GetProperty("recordes")[0].GetInt32());
        Assert.Equal(4, Salvo.GetProperty("recordeCristais").GetInt32());

        cena.Executar("menu");
        Jogar();
        Bater();
        jogo.Cristais = 1;
        cena.Executar("encerrar");
        // The second run beats neither record, so both stay as they were. Its crystals are still
        // banked: 4 + 1 = 5 in the file.
        Assert.Equal(distancia, jogo.Recorde);
        Assert.Equal(4, jogo.RecordeCristais);
        Assert.Equal(5, Salvo.GetProperty("cristais").GetInt32());
        // The second run's score is not reported.
        Assert.Single(Social.placares);

        cena.Executar("modo 1");
        // Mode 1 keeps its own record, which starts at 0.
        Assert.Equal(0, jogo.Recorde);
    }

    [Fact]
    public void JanelaDeFimEncheAteADistanciaEQuebraACoroa()
    {
        // The first run crashes on the obstacle layouts to set a short record. The original
        // layouts are then put back so that the second run reaches level 1 and beats it.
        LayoutBloco[] layouts = modo.layouts;
        ObstaculosNoMeio();
        Jogar();
        Bater();
        cena.Executar("encerrar");
        int recorde = jogo.Distancia;
        cena.Executar("menu");
        modo.layouts = layouts;
        Jogar();
        RodarAte(() => jogo.LevelJogador == 1);
        Bater();
        cena.Executar("encerrar");

        Transform janela = Janela("Fim de Jogo");
        var progresso = janela.Find("Progresso").GetComponent<VisualizadorDeProgresso>();
        // Runs the whole fill animation before the final texts are checked.
        cena.Rodar(progresso.duracaoTotal);
        Assert.Equal(jogo.Distancia.ToString(), progresso.textoDistancia.text);
        Assert.Equal("/" + recorde, progresso.textoRecorde.text);
        // A beaten record shows the broken crown, the new-record marker and the panel's Ligado
        // flag.
        Assert.Same(progresso.coroaQuebrada, janela.Find("Progresso/Ponto de Destino/Icone").GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.True(janela.Find("Progresso/Ponto Novo Recorde").gameObject.activeSelf);
        Assert.True(progresso.animatorPainel.bools["Ligado"]);
    }

    [Fact]
    public void BarraPassaDoRecordeOuFazDoValorORecorde()
    {
        // A value of 150 against a best of 100 reads as 150%, and every point icon shows its
        // passed sprite.
        BarraDeEstatistica barra = cena.Barra(150, 100);
        Assert.Equal("150", barra.textoValorAbsoluto.text);
        Assert.Equal("150%", barra.textoValorPorcentagem.text);
        Assert.Equal("BEST: 100", barra.textoValorTotal.text);
        Assert.Equal(400, barra.transform.Find("Ponto").GetComponent<RectTransform>().anchoredPosition.x);
        Assert.All(barra.pontos, p => Assert.Same(p.spriteUltrapassado, p.icone.sprite));

        // With a best of 0, the value itself becomes the best and reads as 100%.
        barra = cena.Barra(80, 0);
        Assert.Equal("BEST: 80", barra.textoValorTotal.text);
        Assert.Equal("100%", barra.textoValorPorcentagem.text);
        Assert.True(barra.animatorPainel.bools["Ligado"]);
    }
}

public class TestesDosDados : TesteDeCena
{
    [Fact]
    public void DadosSalvosVoltamEArquivoRuimOuIncompletoMantemOPadrao()
    {
        dados.cristais = 42;
        dados.skinEquipada = 2;
        dados.inventario.Add(9);
        // The saved inventory holds 0, 4 and 7 plus the added 9, and it is restored even after the
        // field is set to null.
        dados.Salvar();
        dados.cristais = 0;
        dados.inventario = null;
        Assert.True(dados.Carregar());
        Assert.Equal(42, dados.cristais);
        Assert.Equal(2, dados.skinEquipada);
        Assert.Equal(new[] { 0, 4, 7, 9 }, dados.inventario);

        // Malformed JSON leaves cristais at its in-memory 42 but the inventory at its default of
        // 0, 4 and 7.
        File.WriteAllText(arquivo, "{ quebrado");
        dados.OnEnable();
        Assert.Equal(42, dados.cristais);
        Assert.Equal(new[] { 0, 4, 7 }, dados.inventario);

        // A file holding only cristais changes that field, and the missing ones keep their
        // defaults.
        File.WriteAllText(arquivo, "{\"cristais\":5}");
        dados.OnEnable();
        Assert.Equal(5, dados.cristais);
        Assert.Equal(4, dados.rastroEquipado);
        Assert.Equal(new[] { 0, 4, 7 }, dados.inventario);
        Assert.Equal(new[] { true, false, false }, dados.mapas);

        // limpar deletes the save file.
        cena.Executar("limpar");
        Assert.False(File.Exists(arquivo));
    }

    [Fact]
    public void LojaMostraEstadosVendeEEquipaCadaTipo()
    {
        dados.cristais = 20;
        cena.Executar("secao 0");
        Assert.Equal(new[] { Estado.Equipado, Estado.Disponivel, Estado.Indisponivel, Estado.Indisponivel }, cena.Botoes().Select(b => b.estado));

        // Item 2 is unavailable, so buying it neither charges crystals nor adds it.
        cena.Executar("item 2");
        cena.Executar("comprar");
        Assert.Equal(20, dados.cristais);
        Assert.False(dados.PossuiItem(2));

        cena.Executar("item 1");
        Assert.True(cena.Botoes()[2].botao.interactable);
        // Item 1 costs 1 crystal (20 to 19), and the purchase is written to the file at once.
        cena.Executar("comprar");
        Assert.Equal(19, dados.cristais);
        Assert.Contains(1, Salvo.GetProperty("inventario").EnumerateArray().Select(c => c.GetInt32()));
        cena.Executar("equipar");
        Assert.Equal(new[] { Estado.Obtido, Estado.Equipado, Estado.Indisponivel, Estado.Indisponivel }, cena.Botoes().Select(b => b.estado));

        cena.Executar("secao 1");
        Assert.Equal(new[] { Estado.Equipado, Estado.Indisponivel, Estado.Indisponivel, Estado.Obtido }, cena.Botoes().Select(b => b.estado));
        cena.Executar("item 3");
        cena.Executar("equipar");
        // Reloading from the file shows that both equips were saved.
        dados.Carregar();
        Assert.Equal(1, dados.skinEquipada);
        Assert.Equal(7, dados.rastroEquipado);
    }
}

public class TestesDoGooglePlayGames
{
    [Fact]
    public void SoStatusPositivoESucesso()
    {
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Success));
        // A cast value of 2, which has no named member, also counts as success, while Failure and
        // Error do not.
        Assert.True(CommonTypesUtil.StatusIsSuccess((ResponseStatus)2));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Failure));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Error));
    }
}
