/*
 * Wraps a texture, gives each wrapper a running ID, and builds one material per shader type the
 * first time it is asked for, then caches it for later calls.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loaded picture, with a material for each way of drawing it
/// </summary>
public class GameImage
{
    private static int nextID = 1;

    public int ID;
    public Texture Texture;
    private readonly Dictionary<ShaderType, Material> materials = new Dictionary<ShaderType, Material>();

    public GameImage(Texture Texture)
    {
        this.ID = nextID++;
        this.Texture = Texture;
    }

    public int Width
    {
        // A missing texture reports a size of 0 instead of failing.
        get { return this.Texture == null ? 0 : this.Texture.width; }
    }

    public int Height
    {
        get { return this.Texture == null ? 0 : this.Texture.height; }
    }

    public Material GetMaterial(ShaderType ShaderType)
    {
        Material material;
        // The shader is looked up by the name Tidalis/ plus the enum name, only on the first
        // request for that type.
        if (!this.materials.TryGetValue(ShaderType, out material))
        {
            material = new Material(Shader.Find("Tidalis/" + ShaderType));
            material.mainTexture = this.Texture;
            this.materials[ShaderType] = material;
        }
        return material;
    }
}
