/*
 * Holds a replacement shader, a toggle flag and a button label.
 */
using UnityEngine;

public class showAlphaOverdraw : MonoBehaviour
{
    public Shader replacementShader;

    bool isSwitched = false;

    string btnLbl = "Display Alpha Overdraw";
}
