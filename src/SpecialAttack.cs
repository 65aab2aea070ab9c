/*
 * Loads three textures for a character from Resources under Character/<id>/, named character,
 * effects and face, and shows each one in its own RawImage.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
public class SpecialAttack : MonoBehaviour
{
    const string path = "Character/{0}/{1}";
    public RawImage char_Texture;
    public RawImage effect_Texture;
    public RawImage face_Texture;

    public void SetInfo(string id)
    {
        string texturePath =string.Format(path, id, "character");
		// If the asset is missing or is not a Texture2D, the as cast gives null and the RawImage
		// gets no texture.
		var tx = Resources.Load(texturePath) as Texture2D;
        char_Texture.texture = tx;
        
        string effectRexturePath = string.Format(path, id, "effects");
        var exTx = Resources.Load(effectRexturePath) as Texture2D;
        effect_Texture.texture = exTx;
        
        string facePath = string.Format(path, id, "face");
        var faceTm = Resources.Load(facePath) as Texture2D;
        face_Texture.texture = faceTm;
        
    }
}
