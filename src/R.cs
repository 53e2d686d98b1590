/*
 * Named resource and shader paths, turned into Res values by the implicit string conversion;
 * nothing is loaded until a value is used.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public static class R
{
    public static readonly Res Bounce = "Bounce";
    public static readonly Res SHADER_COLORED = "Custom/Colored";
    public static readonly Res SHADER_GRAY = "Custom/Gray";
    public static readonly Res MAT_COLORED = "Shader/ColorMaterial";
    public static readonly Res MAT_GRAY = "Shader/GrayMaterial";
    public static readonly Res LevelConfig = "level";
}
