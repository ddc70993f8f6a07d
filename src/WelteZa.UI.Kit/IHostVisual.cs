namespace WelteZa.UI.Kit
{
    /// <summary>
    /// A view model that is handed the visual hosting it.
    /// </summary>
    public interface IHostVisual<in T>
    {
        void AttachControl(T control);
    }
}
