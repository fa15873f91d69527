/*
 * Looks up textures by name in an inspector-filled list; the first entry that compares equal wins,
 * and null is returned if none does.
 */
using UnityEngine;

public class GameResources : MonoBehaviour
{
    public GameTexture[] textures;

    [System.Serializable]
    public class GameTexture
    {
        public string name;
        public Texture texture;
    }

    public Texture GetTexture(string name)
    {
        foreach (GameTexture tex in textures)
        {
            if (tex.name.CompareTo(name) == 0)
                return tex.texture;
        }

        return null;
    }
}
