/*
 * Persists player progress as JSON in playerData.dat under Application.persistentDataPath.
 * ControleDeDados keeps the live values in public fields. OnEnable first fills in defaults, then
 * overwrites them with whatever the saved file provides. Salvar copies the fields into the
 * serialisable Dados record and writes the whole file; adding an item or equipping one saves
 * immediately. Player skins and trail skins each hold one equipped key.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Snapshot serialised by JsonUtility; its field names define the file format, so a renamed field
/// loads from older saves as its default.
/// </summary>
[Serializable]
class Dados
{
    public int[] recordes;
    public int recordeCristais;
    public int cristais;
    public List<int> inventario;
    public int skinEquipada;
    public int rastroEquipado = 4;
    public bool[] mapas;
    public bool[] missoes;

}

public class ControleDeDados : MonoBehaviour
{
    public static ControleDeDados main;

    public int[] recordeDistancia;
    public int recordeCristais;
    public int cristais;
    public List<int> inventario;
    public int skinEquipada;
    public int rastroEquipado = 4;
    public bool[] mapas;
    public bool[] missoes;

    private void Awake()
    {
        // The first instance becomes main; any later one destroys its GameObject.
        if (main == null)
        {
            main = this;
        }
        else if (main != this)
        {
            Destroy(gameObject);
        }
    }

    private void InicializarDados()
    {
        // The default inventory owns keys 0, 4 and 7; per-mode arrays are sized by
        // GameManager.modosDeJogo, with only the first map unlocked.
        inventario = new List<int>();
        inventario.Add(0);
        inventario.Add(4);
        inventario.Add(7);

        recordeDistancia = new int[GameManager.modosDeJogo];

        mapas = new bool[GameManager.modosDeJogo];
        mapas[0] = true;
    }

    public void OnEnable()
    {
        // Defaults come first, so collections absent from the file still hold usable values after
        // loading.
        InicializarDados();
        Carregar();
    }

    public void LimparDados()
    {
        if (File.Exists(Application.persistentDataPath + "/playerData.dat"))
        {
            File.Delete(Application.persistentDataPath + "/playerData.dat");
        }
    }

    //Salvar e carregar dados
    [ContextMenu("Salvar dados")]
    public void Salvar()
    {
        Dados dados = new Dados();
        dados.recordes = recordeDistancia;
        dados.recordeCristais = recordeCristais;
        dados.cristais = cristais;
        dados.inventario = inventario;
        dados.skinEquipada = skinEquipada;
        dados.rastroEquipado = rastroEquipado;
        dados.missoes = missoes;
        dados.mapas = mapas;

        string json = JsonUtility.ToJson(dados);
        File.WriteAllText(Application.persistentDataPath + "/playerData.dat", json);
    }
    
    [ContextMenu("Carregar dados")]
    public bool Carregar()
    {
        if (File.Exists(Application.persistentDataPath + "/playerData.dat"))
        {
            Dados dados;
            try
            {
                // Malformed JSON makes JsonUtility throw ArgumentException, which is reported as a
                // failed load with no field changed.
                dados = JsonUtility.FromJson<Dados>(File.ReadAllText(Application.persistentDataPath + "/playerData.dat"));
            }
            catch (ArgumentException)
            {
                return false;
            }
            if (dados == null) return false;
            
            // Scalars are copied as stored, while null collections leave the defaults from
            // InicializarDados in place.
            recordeCristais = dados.recordeCristais;
            cristais = dados.cristais;
            skinEquipada = dados.skinEquipada;
            rastroEquipado = dados.rastroEquipado;

            if (dados.inventario != null) inventario = dados.inventario;

            if (dados.recordes != null) recordeDistancia = dados.recordes;

            if (dados.mapas != null) mapas = dados.mapas;

            if (dados.missoes != null) missoes = dados.missoes;

            return true;
        }

        return false;
    }

    public bool PossuiItem(int chave)
    {
        return inventario.Contains(chave);
    }

    public void AdicionarItemInventario(int chave)
    {
        // Duplicates are not checked, and each addition rewrites the whole save file.
        inventario.Add(chave);
        Salvar();
    }

    public bool EstaEquipado(ItemDaLoja item)
    {
        // Compares exact runtime types, so a subclass of SkinDeJogador or SkinDeRastro matches
        // neither branch and counts as not equipped.
        Type tipo = item.GetType();

        if (tipo == typeof(SkinDeJogador)) return item.chave == skinEquipada;
        if (tipo == typeof(SkinDeRastro)) return item.chave == rastroEquipado;

        return false;
    }

    public void Equipar(ItemDaLoja item)
    {
        Type tipo = item.GetType();
        if (tipo == typeof(SkinDeJogador)) skinEquipada = item.chave;
        if (tipo == typeof(SkinDeRastro)) rastroEquipado = item.chave;

        // Saves even when the item matched neither type.
        Salvar();
    }
}
