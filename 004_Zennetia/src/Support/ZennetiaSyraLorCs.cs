/*
 * Declares four small internal contracts: a labelled sink that can be enabled and is given a value
 * with text, a callback registrar, a start and stop runnable, and a registry that holds one
 * general geocoder plus geocoders keyed by Country, with a refresh call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;

using IntPtr = System.IntPtr;
namespace Support {
	internal interface ISink<T> {
		string Label { get; }
		bool IsEnabled { get; }
		void Assign(T value, string text);
	}
	
	internal interface ICallbackRegistrar {
		void RegisterCallback(System.Action callback);
	}
	
	internal interface IRunnable {
		void Start();
		void Stop();
	}

	internal interface IGeocoderRegistry {
		void SetExternalGeocoder(Zennetia.SyraLor.Geocoding.IExternalGeocoder geocoder);
		void SetCountryGeocoder(Zennetia.SyraLor.Geocoding.IExternalGeocoder geocoder, Zennetia.SyraLor.Country country);
		Zennetia.SyraLor.Geocoding.IExternalGeocoder GetCountryGeocoder(Zennetia.SyraLor.Country country);
		void Refresh();
	}
}
