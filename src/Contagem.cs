/*
 * Counts down from 3 to "GO!" on unscaled time, then resumes the game through GameManager and
 * destroys itself.
 */
using TMPro;
using UnityEngine;

public class Contagem : MonoBehaviour
{
    public TextMeshProUGUI contador;
    private const float duracao = 4;
    private float tempo;

    private void Awake()
    {
        tempo = duracao;
    }

    void Update()
    {
        // Unscaled time keeps the count running even when timeScale is zero.
        tempo -= Time.unscaledDeltaTime;

        // This fires once, since the object is destroyed; the text is still set this frame.
        if (tempo < 0)
        {
            ComecarJogo();

            Destroy(gameObject);
        }

        if (tempo >= 1) contador.text = ((int)tempo).ToString();
        else contador.text = "GO!";
    }

    private void ComecarJogo()
    {
        GameManager.main.RetomarJogo();
    }

}
