/*
 * Animates a UI progress bar from zero up to valor over duracao seconds of unscaled time. It moves
 * a "Ponto" marker and stretches a "Linha" child in proportion to the bar's current width.
 * IniciarBarra must run before the per-frame AtualizarBarra (Start does this) because it caches
 * the child RectTransforms and seeds novoTotal. When the animated value passes total, novoTotal
 * grows with it, so the bar stays within its width while milestone points slide back and switch to
 * their passed sprite.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BarraDeEstatistica : MonoBehaviour
{
	[System.Serializable]
	public class Ponto
	{
		public float posicao;
		public RectTransform rect;
		public Image icone;
		public TextMeshProUGUI texto;
		public Sprite spriteOriginal;
		public Sprite spriteUltrapassado;
		public bool marcoInicial;
	}

	[Header("Propriedades")]
	public float duracao;
	
	[Header("Valores")]
	public float valor;
	public float total;

	[Header("Opcionais")]
	public TextMeshProUGUI textoValorAbsoluto;
	public TextMeshProUGUI textoValorPorcentagem;
	public TextMeshProUGUI textoValorTotal;
	public Animator animatorPainel;
	public Ponto[] pontos;

	private RectTransform rect;
	private RectTransform ponto;
	private RectTransform linha;

	private float tamanhoBarra;
	private float tempo;
	private float novoTotal;

	private void Start()
	{
		IniciarBarra();
	}

	private void Update()
	{
		AtualizarBarra();
	}

	public void IniciarBarra()
	{
		// A zero total falls back to valor, so later divisions use a non-zero scale whenever valor
		// is non-zero.
		if (total == 0) total = valor;
		rect = GetComponent<RectTransform>();
		ponto = transform.Find("Ponto").GetComponent<RectTransform>();
		linha = transform.Find("Linha").GetComponent<RectTransform>();
		tamanhoBarra = rect.rect.width;

		if (textoValorTotal) textoValorTotal.text = "BEST: " + total.ToString();

		tempo = 0;
		novoTotal = total;

		for (int i = 0; i < pontos.Length; i++)
		{
			// Points flagged marcoInicial are pinned to total, so they mark the value being
			// compared against.
			if (pontos[i].marcoInicial) pontos[i].posicao = total;
			pontos[i].texto.text = pontos[i].posicao.ToString();
		}
	}

	private void AtualizarBarra()
	{
		tamanhoBarra = rect.rect.width;
		// Dividing by duracao makes tempo reach 1 after duracao seconds even when timeScale is
		// zero; with duracao 2 it is 0.5 after one second.
		tempo += Time.unscaledDeltaTime / duracao;
		tempo = Mathf.Clamp01(tempo);

		float atual = Mathf.Lerp(0, valor, tempo);

		// Past total, the scale follows atual, so porcentagem stays 1; with total 100 and atual
		// 150, a point at posicao 100 sits at two thirds of the width.
		if (atual > total) novoTotal = atual;

		float porcentagem;
		if (total > 0) porcentagem = atual / novoTotal;
		else porcentagem = 0;

		ponto.anchoredPosition = new Vector2(porcentagem * tamanhoBarra, ponto.anchoredPosition.y);
		linha.sizeDelta = new Vector2(porcentagem * tamanhoBarra, linha.sizeDelta.y);
		if (textoValorAbsoluto) textoValorAbsoluto.text = ((int) atual).ToString();
		if (total > 0)
		{
			for (int i = 0; i < pontos.Length; i++)
			{
				pontos[i].rect.anchoredPosition = new Vector2((pontos[i].posicao / novoTotal) * tamanhoBarra, pontos[i].rect.anchoredPosition.y);
				if (pontos[i].icone && atual > pontos[i].posicao) pontos[i].icone.sprite = pontos[i].spriteUltrapassado;
			}
			// Unlike the bar, this percentage is measured against the original total, so valor 150
			// over total 100 ends at 150%.
			if (textoValorPorcentagem) textoValorPorcentagem.text = ((int) (tempo * valor * 100 / total)).ToString() + "%";
		}

		// The panel animator is switched on only at the end, and only when valor equals total
		// exactly.
		if (porcentagem == 1 && animatorPainel && valor == total) animatorPainel.SetBool("Ligado", true);
	}
}
