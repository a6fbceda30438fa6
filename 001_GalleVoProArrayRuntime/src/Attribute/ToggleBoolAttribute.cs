namespace GalleVo.ProArray.Runtime.Attribute
{
    /// <summary>
    /// Carries no data; only its presence on a field matters.
    /// </summary>
    public class ToggleBoolAttribute : UnityEngine.PropertyAttribute
    {
    }
}
