/*
 * Keeps one lazily created MobileServiceClient whose backend address and application key are
 * chosen by ConfigurationName. Every request the client sends passes through AppKeyHandler, which
 * adds the key as a header. Changing ConfigurationName to a different value drops the cached
 * client. The next read of MobileService then builds a new client for that configuration and sets
 * its HTTP timeout.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;

namespace TalnoVo.Smart.Core
{
	public static class MobileServiceReference
	{
		class AppKeyHandler : DelegatingHandler
		{
			readonly string _key;
			public AppKeyHandler(string aKey)
			{
				_key = aKey;
			}

			protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				// The header is added to each outgoing request before the request is passed to the
				// inner handler.
				request.Headers.Add("IS-APPLICATION-KEY", _key);
				return base.SendAsync(request, cancellationToken);
			}
		}

		private static string _configurationName;
		public static string ConfigurationName
		{
			get => _configurationName;
			set
			{
				// Assigning the same name again keeps the existing client.
				if(_configurationName != value)
				{
					_configurationName = value;
					_mobileService = null;
				}
			}
		}
		static MobileServiceClient _mobileService;
		public static MobileServiceClient MobileService
		{
			get
			{
				if(_mobileService == null)
				{
					switch(ConfigurationName)
					{
					case ServerTypes.GOLD:
						_mobileService = new MobileServiceClient(
							"https://prod.app-backend.example",
							new AppKeyHandler("<APP_KEY_GOLD>"));
						break;
					case ServerTypes.TEST:
						_mobileService = new MobileServiceClient(
							"https://staging.app-backend.example",
							new AppKeyHandler("<APP_KEY_TEST>"));
						break;
					case ServerTypes.HEAD:
						_mobileService = new MobileServiceClient(
							"https://preview.app-backend.example",
							new AppKeyHandler("<APP_KEY_PREVIEW>"));
						break;
					// Any name other than the three server types, including null, selects the
					// development backend.
					default:
						_mobileService = new MobileServiceClient(
							"http://dev.app-backend.example/BackendService",
							new AppKeyHandler("<APP_KEY_DEV>"));
						break;
					}
					// Runs right after creation, so the timeout is in place before the client is
					// first returned.
					SetMobileServiceHttpClientTimeout();
				}
				return _mobileService;
			}
		}

		/// <summary>
		/// This method gets the real HttpClient assigned as the source of the transmission
		/// and sets its timeout to two minutes.
		/// </summary>
		static void SetMobileServiceHttpClientTimeout()
		{
			// Gets the "HttpClient" property from the MobileServiceClient
			object httpClientInternal = _mobileService.GetType().GetRuntimeProperties()
				.First(prop => prop.Name == "HttpClient").GetValue(_mobileService);

			// Gets the "httpClient" field from the "HttpClient" property value
			// and assign the timeout interval that will be used
			((HttpClient)httpClientInternal.GetType().GetRuntimeFields()
				.First(f => f.Name == "httpClient").GetValue(httpClientInternal)).Timeout = new TimeSpan(0, 2, 0);
		}
	}
}
