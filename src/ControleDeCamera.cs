/*
 * Keeps a single camera instance in main and shakes it around its starting local position, with a
 * strength that fades linearly to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControleDeCamera : MonoBehaviour
{
    public static ControleDeCamera main;

    private Coroutine corroutine;
    private float tremor, duracaoTremor;
    private Vector3 posicaoInicial;

    public void OnEnable()
    {
        // The first enabled instance becomes main; later ones destroy their GameObject.
        if(main == null)
        {
            main = this;
        }
        else if (main != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        posicaoInicial = transform.localPosition;
    }

    public void TremerTela(float forca, float duracao)
    {
        tremor = forca;
        duracaoTremor = duracao;
        // A new shake cancels the running one, and the new coroutine restores posicaoInicial when
        // it ends.
        if (corroutine != null) StopCoroutine(corroutine);
        corroutine = StartCoroutine(Tremor());
    }

    IEnumerator Tremor()
    {
        float forcaInicial = tremor;
        float tempo = duracaoTremor;
        while(tempo > 0)
        {
            // Each axis gets an offset drawn between -tremor/2 and tremor/2.
            transform.localPosition = posicaoInicial + new Vector3(Random.Range(-tremor / 2f, tremor / 2f), Random.Range(-tremor / 2f, tremor / 2f), Random.Range(-tremor / 2f, tremor / 2f));
            // Linear decay: strength 1 over 0.5 s has dropped to 0.5 when 0.25 s remain.
            tremor = forcaInicial * tempo / duracaoTremor;
            tempo -= Time.deltaTime;
            yield return null;
        }

        transform.localPosition = posicaoInicial;
    }
}
