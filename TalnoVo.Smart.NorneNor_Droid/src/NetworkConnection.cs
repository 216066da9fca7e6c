/*
 * Refreshes an IsConnected flag from Android's connectivity service on demand. The flag starts
 * false, can be set by any caller, and keeps its value until CheckNetworkConnection runs again.
 */
using Android.Content;
using Android.App;
using Android.Net;
using Android.OS;
using TalnoVo.Smart.NorneNorBase.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor_Droid.NetworkConnection))]


namespace TalnoVo.Smart.NorneNor_Droid
{
	public class NetworkConnection: INetworkConnection
	{
		public NetworkConnection()
		{
		}
		public bool IsConnected { get; set; }
		public void CheckNetworkConnection()
		{
			var connectivityManager =
					(ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
			// A null active network counts as disconnected, the same as a network that exists but
			// is not connected.
			var activeConnection = connectivityManager.ActiveNetworkInfo;
			if ((activeConnection != null) && activeConnection.IsConnected)
			{
                IsConnected = true;
            }
            else
            {
                IsConnected = false;
            }
        }
	}
}
