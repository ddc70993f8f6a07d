// Stand-in for the DevExpress docking library, which no package registry serves: only the
// interface that the trading tab's panels implement. Written from its callers, not the maker's code.
namespace DevExpress.Xpf.Docking
{
    /// <summary>
    /// A view model that names the docking group its panel is placed in.
    /// </summary>
    public interface IMVVMDockingProperties
    {
        string TargetName { get; set; }
    }
}
