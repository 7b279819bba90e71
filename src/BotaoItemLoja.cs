/*
 * Shop button for one ItemDaLoja. It reads ControleDeDados.main to pick one of four display states
 * and forwards clicks to the ControleDeLoja. AtualizarDisponibilidade checks ownership first, then
 * whether the item is equipped; for unowned items, it compares the crystal balance with the cost.
 * Each state method sets the marker, the marker button and the lock overlay together, so they stay
 * consistent.
 */
using UnityEngine.UI;
using UnityEngine;

public class BotaoItemLoja : MonoBehaviour
{
    public ControleDeLoja loja;
    public ItemDaLoja item;

    public enum Estado { Obtido, Disponivel, Equipado, Indisponivel }
    public Estado estado;
    public bool obtido;

    public Sprite desmarcado;
    public Sprite marcado;
    public Sprite bloqueado;
    public Sprite desbloqueado;

    public Image fundoBloqueio;
    public Image iconeBloqueio;
    public Image icone;
    public Image marcador;

    public Button botao;
    public Button botaoMarcador;

    private void Start()
    {
        icone.sprite = item.icone;
        AtualizarDisponibilidade();
    }

    public void SelecionarItem()
    {
        loja.SelecionarItem(this);
    }
    public void DeselecionarItem()
    {
        // Only re-enables the main button, leaving the state and marker unchanged.
        botao.interactable = true;
    }

    public void EquiparItem()
    {
        // Selects this button in the shop before asking the shop to equip.
        loja.SelecionarItem(this);
        loja.EquiparItem();
    }

    public void AtualizarDisponibilidade()
    {
        ControleDeDados dados = ControleDeDados.main;

        if (dados.PossuiItem(item.chave))
        {
            obtido = true;
            if (dados.EstaEquipado(item))
            {
                ItemEquipado();
            }
            else
            {
                ItemAdquirido();
            }
        }
        else
        {
            obtido = false;
            // An exact balance counts as affordable: with 50 crystals, an item costing 50 shows as
            // available.
            if (dados.cristais >= item.custo)
            {
                ItemDisponivel();
            }
            else
            {
                ItemIndisponivel();
            }
        }
    }

    private void ItemIndisponivel()
    {
        estado = Estado.Indisponivel;

        marcador.enabled = false;
        botaoMarcador.interactable = false;
        fundoBloqueio.gameObject.SetActive(true);
        // Unaffordable items get a translucent red overlay and the locked sprite.
        fundoBloqueio.color = new Color(1, 0, 0, 0.25f);
        iconeBloqueio.sprite = bloqueado;
    }

    private void ItemDisponivel()
    {
        estado = Estado.Disponivel;

        marcador.enabled = false;
        botaoMarcador.interactable = false;
        fundoBloqueio.gameObject.SetActive(true);
        // Affordable but unowned items keep the overlay, tinted differently, and show the unlocked
        // sprite.
        fundoBloqueio.color = new Color(0.2f, 0.2f, 2, 0.25f);
        iconeBloqueio.sprite = desbloqueado;
    }

    private void ItemAdquirido()
    {
        estado = Estado.Obtido;

        marcador.enabled = true;
        botaoMarcador.interactable = true;
        marcador.sprite = desmarcado;
        fundoBloqueio.gameObject.SetActive(false);
    }

    private void ItemEquipado()
    {
        estado = Estado.Equipado;

        marcador.enabled = true;
        // The equipped item shows the checked marker, but its marker button is disabled, so it
        // can't be toggled here.
        botaoMarcador.interactable = false;
        marcador.sprite = marcado;
        fundoBloqueio.gameObject.SetActive(false);
    }
}
