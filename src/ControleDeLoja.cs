/*
 * Shows one shop section at a time as buttons cloned from prefabBotao under conteudo, and keeps
 * track of the button last selected. Buying spends crystals through ControleDeDados, and equipping
 * is passed to ControleDeDados; both then refresh every shown button. Start opens the first
 * section.
 */
using UnityEngine;
using TMPro;

public class ControleDeLoja : MonoBehaviour
{
    [Header("Seções")]
    public SecaoLoja[] secoes;
    public TextMeshProUGUI textoTitulo;

    [Header("Itens")]
    public BotaoItemLoja prefabBotao;
    public Transform conteudo; // Pai dos botões da seção mostrada
    public BotaoItemLoja itemSelecionado;

    void Start()
    {
        MostrarSecao(0);
    }

    // Chamado pelas abas das seções
    public void MostrarSecao(int indice)
    {
        // The old buttons are removed and the selection cleared before the new buttons are made,
        // so no button of another section stays selected.
        foreach (Transform botao in conteudo)
        {
            Destroy(botao.gameObject);
        }
        itemSelecionado = null;

        textoTitulo.text = secoes[indice].nome;
        foreach (ItemDaLoja item in secoes[indice].itens)
        {
            BotaoItemLoja botao = Instantiate(prefabBotao, conteudo);
            botao.loja = this;
            botao.item = item;
        }
    }

    public void SelecionarItem(BotaoItemLoja botao)
    {
        if (itemSelecionado) itemSelecionado.DeselecionarItem();
        // The selected button is made non-interactable, and the one selected before it is
        // deselected first.
        botao.botao.interactable = false;
        itemSelecionado = botao;
    }

    public void EquiparItem()
    {
        // Needs a selected button; after MostrarSecao, itemSelecionado is null until a button is
        // selected.
        ControleDeDados.main.Equipar(itemSelecionado.item);
        AtualizarBotoes();
    }

    // Botão de compra: só vende o que ainda não foi obtido e cabe nos cristais
    public void ComprarItem()
    {
        ControleDeDados dados = ControleDeDados.main;
        ItemDaLoja item = itemSelecionado.item;
        // Nothing happens for an item already owned or one the player cannot pay for. For example,
        // a 30-crystal item with 29 crystals is refused.
        if (dados.PossuiItem(item.chave) || dados.cristais < item.custo) return;

        dados.cristais -= item.custo;
        dados.AdicionarItemInventario(item.chave); // Também salva
        AtualizarBotoes();
    }

    void AtualizarBotoes()
    {
        foreach (Transform botao in conteudo)
        {
            botao.GetComponent<BotaoItemLoja>().AtualizarDisponibilidade();
        }
    }
}
