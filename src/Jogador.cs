/*
 * Moves the player forward along z at a speed that grows each frame, while it is alive and not
 * paralysed, and writes the run's distance into GameManager. The first instance to wake becomes
 * the static reference, and later copies destroy their object. Trigger contacts collect crystals,
 * start a death on obstacles, or advance the level at the current mode's checkpoint block. A death
 * shakes the camera and waits out the shake, then offers a revive only if the crystals cover its
 * cost, else ends the game.
 */
using System.Collections;
using UnityEngine;

public class Jogador : MonoBehaviour
{
    public static Jogador main;

    [Header("Movimento")]
    public float velocidade;
    public float velocidadeInicial;
    public float aceleracao;

    [Header("Estado")]
    public bool paralizado;
    public bool vivo;

    [Header("Efeitos")]
    public float forcaTremor = 0.5f;
    public float duracaoTremor = 0.5f;

    // Distancia when the run (re)started: a revive goes on from the checkpoint's distance at z 0
    int distanciaInicial;

    void Awake()
    {
        if (main == null)
        {
            main = this;
        }
        else if (main != this)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (paralizado || !vivo) return;

        velocidade += aceleracao * Time.deltaTime;
        transform.position += new Vector3(0, 0, velocidade * Time.deltaTime);
        // For example, an offset of 300 and z 12.7 gives a distance of 312.
        GameManager.main.Distancia = distanciaInicial + (int)transform.position.z;
    }

    public void NovoJogo()
    {
        transform.position = Vector3.zero;
        velocidade = velocidadeInicial;
        distanciaInicial = GameManager.main.Distancia;
        vivo = true;
    }

    public void RecomecarJogo()
    {
        NovoJogo();
    }

    public void EncerrarJogo()
    {
        vivo = false;
    }

    // The shake plays out before the game stops, since it runs on scaled time
    IEnumerator Morrer()
    {
        ControleDeCamera.main.TremerTela(forcaTremor, duracaoTremor);
        for (float tempo = 0; tempo < duracaoTremor; tempo += Time.deltaTime)
        {
            yield return null;
        }

        // The revive offer only when it can be paid
        GameManager jogo = GameManager.main;
        if (jogo.Cristais >= jogo.custoReviver) jogo.TelaDeAnuncio();
        else jogo.FimDeJogo();
    }

    void OnTriggerEnter(Collider outro)
    {
        if (!vivo) return;

        GameManager jogo = GameManager.main;
        if (outro.GetComponent<Item>())
        {
            jogo.Cristais++;
            outro.gameObject.SetActive(false);
        }
        else if (outro.GetComponent<Obstaculo>())
        {
            // Cleared before the coroutine starts, so Update stops moving the player and further
            // triggers are ignored during the shake.
            vivo = false;
            StartCoroutine(Morrer());
        }
        else
        {
            // The checkpoint block closes a level
            Bloco bloco = outro.GetComponent<Bloco>();
            if (bloco && bloco.layout == jogo.modos[jogo.modoAtual].layoutCheckpoint) jogo.ProximoLevel();
        }
    }
}
