using UnityEngine;

public class Obstaculo : MonoBehaviour
{
    public Color cor; // Set by Bloco.DefinirCor with the material's colour
}
