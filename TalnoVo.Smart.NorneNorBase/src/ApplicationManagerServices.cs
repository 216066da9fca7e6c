using System;
using TalnoVo.Smart.Core.Data;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNorBase
{
    public interface IApplicationManagerServiceManagement
    {
        IApplicationManagerServicesFactory ApplicationManagerServicesFactory { get; set; }
    }

    /// <summary>Builds the services that the application manager hands out.</summary>
    public interface IApplicationManagerServicesFactory
    {
        IDependencyServiceProvider DependencyServiceProvider { get; }

        SQLiteHandler CreateSQLiteHandler();
    }

    public interface IDependencyServiceProvider
    {
        T Get<T>() where T : class;
    }

    /// <summary>
    /// Services of Xamarin.Forms: the platform implementations registered for DependencyService,
    /// and the database in the application's data folder.
    /// </summary>
    public class XFormsApplicationManagerServicesFactory : IApplicationManagerServicesFactory, IDependencyServiceProvider
    {
        public IDependencyServiceProvider DependencyServiceProvider => this;

        public T Get<T>() where T : class => DependencyService.Get<T>();

        public SQLiteHandler CreateSQLiteHandler()
        {
            return new SQLiteHandler(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create));
        }
    }
}
