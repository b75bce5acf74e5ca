/*
 * Holds named font sets, each a font asset plus its textures.
 */
using UnityEngine;

public class FontPack : MonoBehaviour {

    public FontSet[] fontsets;

}

[System.Serializable]
public class FontSet
{
    public string name;
    public TextAsset font;
    public Texture2D[] textures;
}
