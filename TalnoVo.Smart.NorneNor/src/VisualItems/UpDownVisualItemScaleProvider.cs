/*
 * Cycles a visual item scale through a fixed list, reading the stored scale when a data source is
 * set and writing each new choice back to that source's project data.
 */
using System;
using System.Linq;
using TalnoVo.Controls.Utils;
using TalnoVo.Smart.Core.Data;
using Xamarin.Forms.Internals;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor.VisualItems.UpDownVisualItemScaleProvider))]

namespace TalnoVo.Smart.NorneNor.VisualItems {
    public class UpDownVisualItemScaleProvider : IVisualItemScaleProvider {

        private static readonly double[] AvailableScales = new double[] { 1, 1.5, 2 };

        private int CurrentScaleIndex { get; set; }

        private UnitOfWorkForSmart DataSource { get; set; }

        public double CurrentScale => AvailableScales[CurrentScaleIndex];

        public void ChangeScale() {
            // Wraps after the last entry, so repeated calls give 1, 1.5, 2, then 1 again.
            CurrentScaleIndex = CurrentScaleIndex == AvailableScales.Length - 1 ? 0 : CurrentScaleIndex + 1;
            if (DataSource != null) {
                DataSource.GetStaticProjectData().VisualItemsScale = AvailableScales[CurrentScaleIndex];
            }
        }

        public void SetDataSource(UnitOfWorkForSmart aDataSource) {
            DataSource = aDataSource;

            var scaleFromSettings = DataSource.GetStaticProjectData().VisualItemsScale;
            // A stored scale that matches no entry gives the default index 0, so scale 1 is used.
            // For example, a stored 1.5 gives index 1, and a stored 3 gives scale 1.
            CurrentScaleIndex = Enumerable.Range(0, AvailableScales.Length).FirstOrDefault(i => AvailableScales[i].EqualsWithEpsilonTo(scaleFromSettings, 1e-05));
        }
    }
}
