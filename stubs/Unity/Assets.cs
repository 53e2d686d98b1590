// Plain stand-in for Unity's asset types (blank placeholders: no pixels, samples or shaders).
using System.Collections.Generic;

namespace UnityEngine;

public class Texture : Object
{
    public int width { get; set; }
    public int height { get; set; }
}

public class Texture2D : Texture
{
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
}

// A placeholder sprite: a 100x100 texture.
public class Sprite : Object
{
    public Texture2D texture { get; internal set; } = new Texture2D(100, 100);
}

public class Shader : Object
{
    /// <summary>
    /// Unlike Unity, which gives null for a shader it can't find, any name gives a new shader here.
    /// </summary>
    public static Shader Find(string name) { return new Shader { name = name }; }
}

public class Material : Object
{
    Dictionary<string, Color> m_Colors = new();

    public Material() { }
    public Material(Material source)
    {
        name = source.name;
        shader = source.shader;
        m_Colors = new Dictionary<string, Color>(source.m_Colors);
    }

    public Shader shader { get; set; } = Shader.Find("Standard");
    public void SetColor(string name, Color value) { m_Colors[name] = value; }

    internal override Object CloneAsset() => new Material(this);
}

public class TextAsset : Object
{
    public TextAsset(string text) { this.text = text; }
    public string text { get; }
}

public class AudioClip : Object { }

public class RuntimeAnimatorController : Object { }

public class PhysicMaterial : Object { }
