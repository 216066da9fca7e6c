namespace TalnoVo.Smart.NorneNor.MenuPage
{
    /// <summary>
    /// Menu entry shown always, with or without an open project.
    /// </summary>
    public interface ICommonMenuItem : IMenuItemViewModel
    {
    }

    /// <summary>
    /// Menu entry shown only while a project is open.
    /// </summary>
    public interface IProjectMenuItem : IMenuItemViewModel
    {
    }
}
