/*
 * Wraps a Resources path that is loaded on demand each time it is used. The implicit conversions
 * let a Res stand wherever a Unity asset type is expected, and each such use calls Resources.Load
 * again. A Res marked instantiated returns a fresh clone on every load instead of the shared
 * asset. Reses adds string extensions that build a Res and a lookup of localized text.
 */
using Spine.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

public struct Res
{
    private bool IsInstantiated { get; set; }

    public string Path { get; set; }

    public Res(string resPath, bool isInstantiated = false)
    {
        Path = resPath;
        IsInstantiated = isInstantiated;
    }

    /// <summary>
    /// 加载资源，并克隆一个新的对象，默认值是 true。
    /// </summary> 
    public Res Instantiate()
    {
        // Loads nothing; it returns a copy marked so that later loads and conversions give a
        // clone.
        return new Res() { Path = Path, IsInstantiated = true };
    }

    public T Instantiate<T>() where T : Object
    {
        return Object.Instantiate(Load<T>());
    }

    public Object Load()
    {
        return Load<Object>();
    }

    public T Load<T>() where T : Object
    {
        if (IsInstantiated)
        {
            // Each call gives a new clone, so repeated conversions of the same instantiated Res
            // create separate objects.
            return Object.Instantiate(Resources.Load<T>(Path));
        }
        else
        {
            return Resources.Load<T>(Path);
        }
    }
    public Object Object
    {
        get
        {
            return Load<Object>();
        }
    }

    public bool IsEmpty
    {
        get
        {
            // True for a null, empty or whitespace path, which includes a default Res.
            return string.IsNullOrWhiteSpace(Path);
        }
    }
    /// <summary>
    /// Lets tables like R and config loaders assign plain strings or concatenated paths.
    /// </summary>
    public static implicit operator Res(string respath)
    {
        return new Res(respath);
    }

    public static implicit operator Object(Res res)
    {
        return res.Load<Object>();
    }

    public static implicit operator GameObject(Res res)
    {
        return res.Load<GameObject>();
    }

    public static implicit operator Transform(Res res)
    {
        return res.Load<Transform>();
    }

    public static implicit operator Sprite(Res res)
    {
        return res.Load<Sprite>();
    }

    public static implicit operator ParticleSystem(Res res)
    {
        return res.Load<ParticleSystem>();
    }

    public static implicit operator Material(Res res)
    {
        return res.Load<Material>();
    }

    public static implicit operator Texture(Res res)
    {
        return res.Load<Texture>();
    }

    public static implicit operator Texture2D(Res res)
    {
        return res.Load<Texture2D>();
    }

    public static implicit operator RuntimeAnimatorController(Res res)
    {
        return res.Load<RuntimeAnimatorController>();
    }

    public static implicit operator PhysicMaterial(Res res)
    {
        return res.Load<PhysicMaterial>();
    }

    public static implicit operator TextAsset(Res res)
    {
        return res.Load<TextAsset>();
    }
    public static implicit operator AudioClip(Res res)
    {
        return res.Load<AudioClip>();
    }

    public static implicit operator SkeletonDataAsset(Res res)
    {
        return res.Load<SkeletonDataAsset>();
    }
}

/// <summary>
/// 资源类型扩展
/// </summary>
public static class Reses
{

    public static Res Load(this string resPath)
    {
        return new Res(resPath);
    }

    public static T Load<T>(this string resPath) where T : Object
    {
        return new Res(resPath).Load<T>();
    }

    public static Res Instantiate(this string resPath)
    {
        return new Res(resPath).Instantiate();
    }

    public static T Instantiate<T>(this string resPath) where T : Object
    {
        return new Res(resPath).Instantiate<T>();
    }

    /// <summary>
    /// Treats the string as a key for Localization.Get.
    /// </summary>
    public static string LocalString(this string key)
    {
        return Localization.Get(key);
    }
}
