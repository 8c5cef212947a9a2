namespace TalneTix.GameFramework
{
    /// <summary>
    /// How ModelComponent.MeshFilter is read: the named meshes are hidden, or only they are shown.
    /// </summary>
    public enum MeshFilterMode
    {
        HideSelected,
        ShowSelected
    }
}
