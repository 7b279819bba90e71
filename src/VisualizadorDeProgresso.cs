/*
 * Animates a progress bar from zero to the run's distance over duracaoTotal seconds, measured
 * against the previous record read from GameManager.main. Start finds the child rects by name and
 * calls Iniciar once, and Update then advances the bar every frame. While the distance is at or
 * below the record, the bar is scaled to the record. Once the distance passes the record, the
 * scale follows the current distance instead, which moves the record marker left and shows the
 * new-record point at the right edge.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class VisualizadorDeProgresso : MonoBehaviour
{
    #region Variáveis


    [Header("Icones")]
    public Sprite coroa;
    public Sprite coroaQuebrada;
    public Sprite bandeira;

    [Header("Textos")]
    public TextMeshProUGUI textoDistancia;
    public TextMeshProUGUI textoRecorde;

    [Header("Opcionais")]
    public Animator animatorPainel;

    RectTransform pontoAtual;
    RectTransform fundo;
    RectTransform linha;
    RectTransform pontoDestino;
    RectTransform pontoNovoRecorde;
    UnityEngine.UI.Image balaoDestino;
    UnityEngine.UI.Image iconeDestino;

    [Header("Propriedades")]
    public float duracaoTotal = 3f;
    float tamanhoFundo;
    float distancia;
    float tempo;
    float velocidade;
    float novoRecorde;

    int distanciaFinal;
    int recorde;


    #endregion

    #region Ciclo de Vida Padrão

    void Start()
    {
        fundo = GetComponent<RectTransform>();
        pontoAtual = transform.Find("Ponto Atual").GetComponent<RectTransform>();
        linha = transform.Find("Linha de Progresso").GetComponent<RectTransform>();
        pontoDestino = transform.Find("Ponto de Destino").GetComponent<RectTransform>();
        pontoNovoRecorde = transform.Find("Ponto Novo Recorde").GetComponent<RectTransform>();

        balaoDestino = pontoDestino.GetComponent<UnityEngine.UI.Image>();
        iconeDestino = pontoDestino.transform.Find("Icone").GetComponent<UnityEngine.UI.Image>();

        Iniciar();
    }

    #endregion

    #region Funções Personalizadas

    void Iniciar()
    {
        tamanhoFundo = fundo.sizeDelta.x;
        print(tamanhoFundo);

        distancia = 0;
        tempo = 0;

        recorde = GameManager.main.antigoRecorde;
        distanciaFinal = GameManager.main.Distancia;

        pontoNovoRecorde.gameObject.SetActive(false);
        pontoNovoRecorde.anchoredPosition = new Vector2(tamanhoFundo, pontoNovoRecorde.anchoredPosition.y);

        // Records of 10 or less are raised to 10 and shown with a flag, which keeps novoRecorde,
        // the divisor in Atualizar, at 10 or more.
        if (recorde <= 10)
        {
            iconeDestino.sprite = bandeira;
            recorde = 10;
        }

        novoRecorde = recorde;

        textoRecorde.text = "/" + ((int)novoRecorde).ToString();
    }

    void Update()
    {
        Atualizar();
    }

    void Atualizar()
    {
        
        tamanhoFundo = fundo.sizeDelta.x;

        tempo += Time.unscaledDeltaTime / duracaoTotal; // Unscaled: the window opens with the game stopped.

        // tempo is never clamped, but Mathf.Lerp clamps it to 1. With duracaoTotal 3 and
        // distanciaFinal 200, 1.5 s gives 100, and from 3 s on the distance stays at 200.
        distancia = Mathf.Lerp(0, distanciaFinal, tempo);

        if(distancia > recorde)
        {
            novoRecorde = distancia;
            balaoDestino.color = new Color(1, 1, 1, 0.1f);
            if(iconeDestino.sprite == coroa)
            {
                iconeDestino.sprite = coroaQuebrada;
            }
            pontoNovoRecorde.gameObject.SetActive(true);
        }

        // For a record of 150, a distance of 100 and a width of 400, the point sits at 266.7. Past
        // the record the ratio stays at 1, so the point holds at the right edge.
        float posicaoDoPontoAtual = (distancia / novoRecorde) * tamanhoFundo;
        pontoAtual.anchoredPosition = new Vector2(posicaoDoPontoAtual, pontoAtual.anchoredPosition.y);
        linha.sizeDelta = new Vector2(posicaoDoPontoAtual, linha.sizeDelta.y);

        // For a record of 150 and a distance of 200, the record marker sits at 0.75 of the width.
        float posicaoDoPontoDestino = (recorde / novoRecorde) * tamanhoFundo;
        pontoDestino.anchoredPosition = new Vector2(posicaoDoPontoDestino, pontoDestino.anchoredPosition.y);

        textoDistancia.text = Mathf.RoundToInt(distancia).ToString();

        // The ratio only reaches exactly 1 once the distance equals or passes the record, and the
        // panel animator is switched on only when the final distance beat it.
        if((posicaoDoPontoAtual / tamanhoFundo) == 1 && animatorPainel)
        {
            if(distanciaFinal > recorde)
            animatorPainel.SetBool("Ligado", true);
        }
    }

    #endregion
}
