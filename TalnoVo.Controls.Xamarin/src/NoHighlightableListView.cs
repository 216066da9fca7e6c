/*
 * A ListView that clears its selection each time a non-null item is tapped, so tapped rows do not
 * stay selected. Dispose detaches the tap handler that the constructor attaches.
 */
using System;
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    public class NoHighlightableListView : ListView, IDisposable
    {
        public NoHighlightableListView() : base()
        {
            ItemTapped += OnItemTapped;
        }

        public void Dispose()
        {
            ItemTapped -= OnItemTapped;
        }

        protected void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            ((ListView)sender).SelectedItem = null;
        }
    }
}
