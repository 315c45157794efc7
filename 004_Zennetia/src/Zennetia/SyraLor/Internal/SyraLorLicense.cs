/*
 * Validates a component license through the .NET LicenseManager, turns the license's string values
 * into a bit set of permitted features, and guards each feature behind a check method. Every check
 * first calls CountUsage. On the first call, CountUsage runs Init, which loads the license and
 * computes the features once. Each call then adds a weighted usage count that ends trial, SDK and
 * test licenses past one million units, and revalidates the license every 50000 units or six
 * hours. Failures go through ReportLicenseFailure and RaiseException, which notify subscribers of
 * the Exception event and then always throw. All state is static and guarded by two separate lock
 * objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Exceptions;
using Elrora.Licensing;

namespace Zennetia.SyraLor.Internal
{
	/// <summary>
	/// Static license gate. The LicenseProvider attribute names the provider that
	/// LicenseManager.Validate uses when SetLicense validates this type with the shared
	/// theLicenseProvider instance.
	/// </summary>
	[LicenseProvider( typeof(Support.LicenseProvider) )]
	[ComVisible( false )]
	public class SyraLorLicense
	{
		/// <summary>
		/// Holds the Branding value from the license, which Init turns into display text read
		/// through BrandingText.
		/// </summary>
		private static string _copyrightText;
		private static ExceptionHandler _exceptionHandler;
		private static ExtendedLicense _license;
		/// <summary>
		/// Weighted usages since the last revalidation; ResetLicense calls SetLicense again once
		/// this passes 50000.
		/// </summary>
		private static int _usageCount = 0;
		private static DateTime _lastLicenseCheck = new DateTime();
		private static DateTime _trialExpires = new DateTime();
		private static Dictionary<Country, bool> _licensedCountries;
		/// <summary>
		/// Weighted usages since this class was loaded. Only IncreaseUsageCount changes it, so it
		/// never goes down, and it ends trial, SDK and test licenses once it exceeds 1,000,000.
		/// </summary>
		private static int _queryErrorCount;
		/// <summary>
		/// Bit set of permitted features, built once by InitializeLicenseData and tested by
		/// HasFeaturePermission in the check methods.
		/// </summary>
		private static LicenseFeature _features;
		private static bool _isTrial;
		private static bool _isBeta;
		private static bool _isDebug;
		private static bool _isTest;
		/// <summary>
		/// Set by SetLicense on each validation and read by CheckCanUseAccessPaths.
		/// </summary>
		internal static bool isZennetiaOrganization = false;
		/// <summary>
		/// These two defaults stand until InitLicensing finds a test license. CheckExpiry reads
		/// them only when _isTest is set, so the MaxValue lifetime is never added to a start time.
		/// </summary>
		private static DateTime _testLicenseStartTime = DateTime.MinValue;
		private static TimeSpan _testLicenseMaxLifetime = TimeSpan.MaxValue;
		/// <summary>
		/// Maps license value names to single feature bits. An explicit value here can set or clear
		/// its bit after the packages are applied; the "Alchemy" key controls the CustomData bit.
		/// </summary>
		private static Dictionary<string, LicenseFeature> _featureFields = new Dictionary<string, LicenseFeature>()
																		{
																			{ "Routing", LicenseFeature.Routing },
																			{ "Geocoding", LicenseFeature.Geocoding },
																			{ "DataQuery", LicenseFeature.DataQuery },
																			{ "Mapping", LicenseFeature.Mapping },
																			{ "Chameleon", LicenseFeature.Chameleon },
																			{ "GeoStreamClient", LicenseFeature.GeoStreamClient },
																			{ "GeoStreamServer", LicenseFeature.GeoStreamServer },
																			{ "Navigation", LicenseFeature.Navigation },
																			{ "Traffic", LicenseFeature.Traffic },
																			{ "Geofences", LicenseFeature.Geofences },
																			{ "SatelliteImagery", LicenseFeature.SatelliteImagery },
																			{ "TileLayers", LicenseFeature.TileLayers },
																			{ "TruckAttributes", LicenseFeature.TruckAttributes },
																			{ "RouteMatrices", LicenseFeature.RouteMatrices },
																			{ "TurnPenalties", LicenseFeature.TurnPenalties },
																			{ "RouteFitting", LicenseFeature.RouteFitting },
																			{ "Alchemy", LicenseFeature.CustomData },
																			{ "NavFramework", LicenseFeature.NavFramework },
																			{ "Cadastral", LicenseFeature.Cadastral },
																			{ "Transactional", LicenseFeature.Transactional },
																			{ "ReachableAreas", LicenseFeature.ReachableAreas },
																			{ "Clustering", LicenseFeature.Clustering },
																			{ "RouteTimeWindows", LicenseFeature.RouteTimeWindows },
																			{ "Rebrand", LicenseFeature.Rebrand }
																		};

		/// <summary>
		/// Maps package value names to bundles that are ORed in when the value counts as true.
		/// "UberLicense" grants All, which sets every bit.
		/// </summary>
		private static Dictionary<string, LicenseFeature> _packageFields = new Dictionary<string, LicenseFeature>()
																		{
																			{ "UberLicense", LicenseFeature.All },
																			{ "StandardPackage", LicenseFeature.StandardPackage },
																			{ "ProfessionalPackage", LicenseFeature.ProfessionalPackage },
																			{ "EnterprisePackage", LicenseFeature.EnterprisePackage },
																			{ "SecurityPackage", LicenseFeature.SecurityPackage },
																			{ "TrackingPackage", LicenseFeature.TrackingPackage },
																			{ "RoutingPackage", LicenseFeature.RoutingPackage },
																			{ "AdvancedRoutingPackage", LicenseFeature.AdvancedRoutingPackage },
																			{ "NavigationPackage", LicenseFeature.NavigationPackage },
																			{ "OptimizationPackage", LicenseFeature.OptimizationPackage }
																		};
		/// <summary>
		/// Further names that grant whole packages. "Routing" is also a key in _featureFields, so
		/// "true" grants RoutingPackage here and the Routing bit later, while "false" grants
		/// nothing here and then clears only the Routing bit.
		/// </summary>
		private static Dictionary<string, LicenseFeature> _licenseFields = new Dictionary<string, LicenseFeature>()
				{
					{ "Security", LicenseFeature.SecurityPackage },
					{ "Geocoder", LicenseFeature.TrackingPackage },
					{ "Tracking", LicenseFeature.TrackingPackage },
					{ "Routing", LicenseFeature.RoutingPackage },
					{ "MobileLBS", LicenseFeature.RoutingPackage },
					{ "AdvancedRouting", LicenseFeature.AdvancedRoutingPackage },
					{ "Navigation", LicenseFeature.NavigationPackage },
					{ "Optimization", LicenseFeature.OptimizationPackage }
				};

		/// <summary>
		/// Guards Init only. CountUsage locks theLicenseProvider instead, and ResetLicense can take
		/// this lock while it holds that one.
		/// </summary>
		private static object _lock = new object();
		private static bool _isInitialised = false;
		/// <summary>
		/// The single instance passed to LicenseManager.Validate; it is also the lock object in
		/// CountUsage.
		/// </summary>
		private static SyraLorLicense theLicenseProvider = new SyraLorLicense();

		/// <summary>
		/// Subscribers are told of each license failure before it is thrown.
		/// </summary>
		public static event ExceptionHandler Exception
		{
			add
			{
				ExceptionHandler oldValue = _exceptionHandler;
				ExceptionHandler deletor;

				// Lock-free update: combine the handler with the value last read and swap it in
				// only if the field still holds that value. If another thread changed it in
				// between, CompareExchange returns the newer value and the loop retries with it.
				do
				{
					deletor = oldValue;
					ExceptionHandler newDelegate = (ExceptionHandler)Delegate.Combine(deletor, value);
					oldValue = System.Threading.Interlocked.CompareExchange(ref _exceptionHandler, newDelegate, deletor);
				} while( oldValue != deletor );
			}
			remove
			{
				ExceptionHandler oldValue = _exceptionHandler;
				ExceptionHandler deletor;

				// Same compare-and-swap retry as in add, using Delegate.Remove.
				do
				{
					deletor = oldValue;
					ExceptionHandler newDelegate = (ExceptionHandler)Delegate.Remove(deletor, value);
					oldValue = System.Threading.Interlocked.CompareExchange(ref _exceptionHandler, newDelegate, deletor);
				} while( oldValue != deletor );
			}
		}

		/// <summary>
		/// Always ends by throwing e, so code after a RaiseException call never runs. If a handler
		/// throws, that exception propagates and e is not thrown.
		/// </summary>
		internal static void RaiseException(Exception e)
		{
			// Copied to a local so a concurrent remove cannot null the field between the check and
			// the call.
			ExceptionHandler handler = _exceptionHandler;
			if ( handler != null )
			{
				handler( e );
			}
			throw e;
		}


		/// <summary>
		/// True only when every bit of testFeatures is in appFeatures. With testFeatures = All
		/// (-1), all 32 bits are needed, and only the All value itself has them.
		/// </summary>
		private static bool HasFeaturePermission(LicenseFeature appFeatures, LicenseFeature testFeatures)
		{
			// test all the features ticked in the license in testFeatures
			return (appFeatures & testFeatures) == testFeatures; // bitwise operator
		}

		/// <summary>
		/// Runs once per process under _lock; later calls return at once. Features and license
		/// flags are therefore computed only here, and the periodic revalidation in SetLicense does
		/// not recompute them.
		/// </summary>
		private static void Init()
		{
			lock( _lock )
			{
				if ( _isInitialised )
				{
					return;
				}
				// Still None while InitLicensing runs CheckLicenseCriteria, so a version failure
				// at that point always shows the dialog in ReportLicenseFailure.
				_features = LicenseFeature.None;

				_licensedCountries = new Dictionary<Country, bool>();
				
				// init elrora licensing
				InitLicensing();
				

				// The Branding text gets the current year put into its {0} placeholder. With no
				// branding, a template with two placeholders is stored unformatted.
				if(string.IsNullOrWhiteSpace(_copyrightText) == false)
				{
					_copyrightText = string.Format(_copyrightText, DateTime.Now.Year.ToString());
				}
				else
				{
					_copyrightText = "{0} {1}, Zennetia";
				}

				_isInitialised = true;
			}
		}

		/// <summary>
		/// Order matters. SetLicense must load _license before the flag readers and GetValue use
		/// it, and the trial, test and version checks run before the feature bits are computed.
		/// </summary>
		static void InitLicensing()
		{
			AppDomain.CurrentDomain.DomainUnload += new EventHandler(CurrentDomain_DomainUnload);

			SetLicense();

			_isTrial = IsTrialLicense();
			_isDebug = IsDebugLicense();
			_isBeta = IsBetaLicense();
			_isTest = IsTestLicense();
			_copyrightText = GetCopyrightText();
			CheckLicenseCriteria(_license);

			if ( _isTrial )
			{
				// A trial license is expected to carry a TrialLimit; its end time feeds
				// TrialTimeRemaining.
				TrialLimit limit = _license.GetLimit( typeof(TrialLimit) ) as TrialLimit;
				_trialExpires = limit.Ends;
			}

			if ( _isTest )
			{
				// The test lifetime is measured from this first load, not from when the license
				// was issued.
				_testLicenseStartTime = DateTime.Now;
				_testLicenseMaxLifetime = GetTestLicenseMaxLifetime();
			}
			InitializeLicenseData();

			_licensedCountries = null;

			CompleteLicenseSetup();
		}

		/// <summary>
		/// Builds _features in layers, each able to override the ones before. Trial grants All;
		/// package and license-type values add bundles; DefaultPackage applies only if nothing was
		/// added; per-feature values set or clear single bits; Allow fields add bits; Deny fields
		/// clear bits last. For example, StandardPackage "true", Routing "false" and NoMap "true"
		/// give the standard bundle without Routing and Mapping.
		/// </summary>
		private static void InitializeLicenseData()
		{
			_features = LicenseFeature.None;
			if(_isTrial)
			{
				_features |= LicenseFeature.All;
			}

			foreach (string field in _packageFields.Keys)
			{
				// Only a value that counts as true adds a package; a "false" value removes nothing
				// here.
				bool? featureValue = GetValue(field);
				if (featureValue != null && featureValue == true)
				{
					_features |= _packageFields[field];
				}
			}

			foreach (string field in _licenseFields.Keys)
			{
				bool? featureValue = GetValue(field);
				if (featureValue != null && featureValue == true)
				{
					_features |= _licenseFields[field];
				}
			}

			// A trial sets All (-1), so a trial never reaches this default.
			if (_features == LicenseFeature.None)
			{
				//if nothing in the license type package mode, use the default package
				_features |= LicenseFeature.DefaultPackage;
			}
			
			foreach (string field in _featureFields.Keys)
			{
				bool? featureValue = GetValue(field);
				// A missing or non-string value leaves the bit alone. Unlike the package loops, a
				// "false" value here actively clears the bit.
				if (featureValue.HasValue)
				{
					if ((bool) featureValue)
					{
						_features |= _featureFields[field];
					}
					else
					{
						_features &= ~_featureFields[field];
					}
				}
			}

			// Allow fields run after the per-feature values, so a true allow field re-adds a bit
			// that a per-feature "false" cleared.
			ProcessLicenseFieldAllow("GsServer", LicenseFeature.GeoStreamServer);
			ProcessLicenseFieldAllow("GsClient", LicenseFeature.GeoStreamClient);
			ProcessLicenseFieldAllow("AllowReBrand", LicenseFeature.Rebrand);
			ProcessLicenseFieldAllow("MapStyles", LicenseFeature.Chameleon);
			ProcessLicenseFieldAllow("CustomData", LicenseFeature.CustomData);
			ProcessLicenseFieldAllow("TruckAttr", LicenseFeature.TruckAttributes);
			ProcessLicenseFieldAllow("TileLayers", LicenseFeature.TileLayers);

			ProcessLicenseFieldAllow("CanUseTurnPenalties", LicenseFeature.TurnPenalties);
			ProcessLicenseFieldAllow("CanUseNavigation", LicenseFeature.Navigation);
			ProcessLicenseFieldAllow("CanUseTraffic", LicenseFeature.Traffic);
			ProcessLicenseFieldAllow("CanUseRouteFitting", LicenseFeature.RouteFitting);
			ProcessLicenseFieldAllow("Transactional", LicenseFeature.Transactional);
			ProcessLicenseFieldAllow("Satellite", LicenseFeature.SatelliteImagery);
			ProcessLicenseFieldAllow("CanUseReachableAreas", LicenseFeature.ReachableAreas);
			ProcessLicenseFieldAllow("CanUseClustering", LicenseFeature.Clustering);


			// Runs after all grants, so a deny field clears its bit whatever package, feature or
			// allow field set it.
			ProcessLicenseFieldDeny("NoRoute", LicenseFeature.Routing);
			ProcessLicenseFieldDeny("NoMap", LicenseFeature.Mapping);
			ProcessLicenseFieldDeny("NoGeocode", LicenseFeature.Geocoding);
			ProcessLicenseFieldDeny("NoQuery", LicenseFeature.DataQuery);
			ProcessLicenseFieldDeny("NoGeoFence", LicenseFeature.Geofences);
			ProcessLicenseFieldDeny("NoRouteTimeWin", LicenseFeature.RouteTimeWindows);
			ProcessLicenseFieldDeny("NoRouteMatrix", LicenseFeature.RouteMatrices);
			// Transactional can be granted above and then cleared here when NoTransactional is
			// also true.
			ProcessLicenseFieldDeny("NoTransactional", LicenseFeature.Transactional);
			ProcessLicenseFieldDeny("NoRouteFitting", LicenseFeature.RouteFitting);
		}

		/// <summary>
		/// Adds the bit only when the value counts as true; a missing or "false" value leaves
		/// _features unchanged.
		/// </summary>
		private static void ProcessLicenseFieldAllow(string feature, LicenseFeature testFeature)
		{
			bool? value = GetValue(feature);
			if (value != null && (bool) value)
			{
				//we are allowing this license
				_features |= testFeature;
			}
		}

		/// <summary>
		/// Clears the bit only when the value counts as true; a missing or "false" value leaves it
		/// set.
		/// </summary>
		private static void ProcessLicenseFieldDeny(string feature, LicenseFeature testFeature)
		{
			bool? value = GetValue(feature);
			if (value != null && (bool) value)
			{
				//we are denying this license
				_features &= ~testFeature;
			}
		}

		/// <summary>
		/// Returns null for a missing or non-string value. A string counts as false only when,
		/// lowercased and trimmed, it equals "false", so "False " is false while "0" or "no" are
		/// true.
		/// </summary>
		public static bool? GetValue(string field)
		{
			object value = _license.Values[field];
			if ( value is String )
			{
				return ((string)value).ToLowerInvariant().Trim() != "false";
			}
			return null;
		}

		private static bool IsTrialLicense()
		{
			return _license.IsTrial;
		}

		/// <summary>
		/// A beta license is one that carries a BetaLimit.
		/// </summary>
		private static bool IsBetaLicense()
		{
			return _license.GetLimit( typeof(BetaLimit) ) != null;
		}

		/// <summary>
		/// Only the presence of the "SDK" value matters, not its text; the flag is exposed as
		/// IsSdk.
		/// </summary>
		private static bool IsDebugLicense()
		{
			return _license.Values["SDK"] != null;
		}

		/// <summary>
		/// Same presence test, on the "Test" value.
		/// </summary>
		private static bool IsTestLicense()
		{
			return _license.Values["Test"] != null;
		}

		/// <summary>
		/// Defaults to two hours. A TimeLimit value is read with TimeSpan.Parse, so "04:00:00"
		/// gives four hours, and any parse failure falls back to the default.
		/// </summary>
		private static TimeSpan GetTestLicenseMaxLifetime()
		{
			TimeSpan testLicenseMaxLifetime = TimeSpan.FromHours( 2 );
			try
			{
				if(_license.Values["TimeLimit"] != null)
				{
					return TimeSpan.Parse(_license.Values["TimeLimit"]);
				}
			}
			catch{}
			return testLicenseMaxLifetime;
		}

		private static string GetCopyrightText()
		{
			return _license.Values["Branding"];
		}

		/// <summary>
		/// Locked so the expiry check, count increase and possible revalidation happen as one step
		/// per call. Weights differ by caller: 1 for most checks, 10 for mapping and transactional,
		/// 100 for routing-type work.
		/// </summary>
		internal static void CountUsage(int usages)
		{
			lock( theLicenseProvider )
			{
				CheckExpiry();

				// Runs before ResetLicense, so on the very first call no license flags are set yet
				// and this cannot throw.
				IncreaseUsageCount( usages );

				ResetLicense( usages );
			}
		}

		/// <summary>
		/// Example: routing checks add 100 each, so a trial passes 1,000,000 on the 10,001st check
		/// (1,000,100). Every later call throws too, since the count only grows.
		/// </summary>
		private static void IncreaseUsageCount( int usages )
		{
			_queryErrorCount += usages;

			const string error = "{0} license usage limit reached. {0} licenses are designed to stop working after 1 million transactions so that it can not be used in production environments. To avoid this error please restart your application or the service that is making calls to SyraLor. You can also test with your RUNTIME license to avoid this error in the future.";
			// Trial is tested first, so a license that is both trial and SDK reports the trial
			// exception. RaiseException throws, so the later ifs are not reached.
			if ( _isTrial && _queryErrorCount > 1000000 )
			{
				CompleteLicenseSetup();
				RaiseException( new TrialExpiredException( string.Format(error, "Trial") ) );
			}
			if ( _isDebug && _queryErrorCount > 1000000 )
			{
				CompleteLicenseSetup();
				RaiseException( new SDKExpiredException( string.Format(error, "SDK") ) );
			}
			if ( _isTest && _queryErrorCount > 1000000 )
			{
				CompleteLicenseSetup();
				RaiseException( new SDKExpiredException( string.Format(error, "Test") ) );
			}
		}

		/// <summary>
		/// Fails when the clock reads earlier than the start time or later than start plus
		/// lifetime. The message shows whole hours, so a 2.5 hour limit reads as 2.
		/// </summary>
		private static void CheckExpiry()
		{
			if ( _isTest )
			{
				// Check to ensure this license doesn't "Pace" itself.
				if (DateTime.Now < _testLicenseStartTime || DateTime.Now > _testLicenseStartTime + _testLicenseMaxLifetime)
				{
					string error = string.Format("This test license has exceeded its {0} hour usage limit. Please restart your application or the service that is making calls to SyraLor. You can also test with your RUNTIME license to avoid this error in the future.", Math.Floor(_testLicenseMaxLifetime.TotalHours));
					RaiseException( new TestLicenseExpiredException( error ) );
				}
			}
		}

		/// <summary>
		/// Trial licenses always pass. Any other version error goes to ReportLicenseFailure, which
		/// throws.
		/// </summary>
		static void CheckLicenseCriteria(ExtendedLicense license)
		{
			string currentVersionError = GetVersionError(license);

			// Check that license is valid.
			if ( currentVersionError != null )
			{
				ReportLicenseFailure( currentVersionError );
			}
		}

		/// <summary>
		/// Compares the assembly version with MinVersion part by part, stopping at the first
		/// difference; null means valid. With MinVersion "4.2", assembly 4.1.x.x matches on 4, then
		/// 1 &lt; 2 returns the new-license error. Assembly 4.3.x.x breaks at 3 &gt; 2 and passes,
		/// and 4.2.x.x passes because all given parts are equal.
		/// </summary>
		internal static string GetVersionError( ExtendedLicense license )
		{
			if ( license.IsTrial )
			{
				return null;
			}

			Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
			int[] currentVersionNumbers = new int[]{currentVersion.Major, currentVersion.Minor, currentVersion.Build, currentVersion.Revision};

			string invalidLicenseError = "License is invalid.";
			string setupVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
			string newLicenseRequiredError = string.Format( "The license you have selected does not support SyraLor {0}." +
				"If you do not have a valid license for this version please contact your sales representative, or register for a trial.", setupVersion );

			string minimumVersion = license.Values["MinVersion"];
			if ( minimumVersion != null )
			{
				string[] minVersionNumberStrings = minimumVersion.Split( ".".ToCharArray() );
				// More than four parts cannot line up with Major, Minor, Build and Revision, so
				// the license is invalid.
				if( minVersionNumberStrings.Length > 4 )
				{
					return invalidLicenseError;
				}

				for(int i = 0; i < minVersionNumberStrings.Length; i++)
				{
					int minVersionNumber;
					if( !int.TryParse( minVersionNumberStrings[i], out minVersionNumber ) )
					{
						return invalidLicenseError;
					}
					if( currentVersionNumbers[i] > minVersionNumber )
					{
						break;
					}
					else if( currentVersionNumbers[i] < minVersionNumber )
					{
						return newLicenseRequiredError;
					}
				}
			}
			return null;
		}

		private static bool IsZennetiaLicense(ExtendedLicense license)
		{
			// A license with no organization is also treated as Zennetia's.
			return license.Organization == null || license.Organization == "Zennetia";
		}

		/// <summary>
		/// Validates through LicenseManager with theLicenseProvider and resets the revalidation
		/// counters. A validation failure is logged and raised as InvalidLicenseException, so the
		/// counter reset below runs only on success.
		/// </summary>
		private static void SetLicense()
		{
			try
			{
				_license = (ExtendedLicense)LicenseManager.Validate(typeof(SyraLorLicense), theLicenseProvider);
				isZennetiaOrganization = IsZennetiaLicense(_license);
			}
			catch(Exception exc)
			{
				Zennetia.SyraLor.Diagnostics.Log.LogException( exc, "Elrora licensing failed" );
				RaiseException( new InvalidLicenseException("Failed to validate license") );
			}
			CompleteLicenseSetup();
			// Check again in 50000 usages or 6 hours
			_usageCount = 0;
			_lastLicenseCheck = DateTime.Now;
		}

		/// <summary>
		/// Called on every CountUsage. It revalidates when no license is loaded yet, after more
		/// than 50000 weighted usages, or after six hours; for example, 501 routing checks add
		/// 50,100 and trigger SetLicense.
		/// </summary>
		private static void ResetLicense(int usages)
		{
			_usageCount += usages;
			if (_license == null || _usageCount > 50000 || (DateTime.Now - _lastLicenseCheck) > TimeSpan.FromHours( 6 ))
			{
				// Only setup if this is the first load.
				if ( _license == null )
				{
					Init();
				}
				SetLicense();

				if(_license == null)
				{
					ReportLicenseFailure( "Failed to get a license" );
				}

				_usageCount = 0;
			}
		}

		/// <summary>
		/// The dialog appears only when Mapping is not permitted, for instance during
		/// initialization while _features is still None. The exception is raised in every case.
		/// </summary>
		internal static void ReportLicenseFailure( string error)
		{
			if ( !HasFeaturePermission( _features, LicenseFeature.Mapping ) )
			{
				Support.LicenseDialog failedLicenseInstance = new Support.LicenseDialog( error, "", typeof(SyraLorLicense).Assembly );
				failedLicenseInstance.ShowDialog();
			}
			RaiseException( new InvalidLicenseException(error) );
		}

		private static void CompleteLicenseSetup()
		{
		}

		/// <summary>
		/// Does not test feature bits. It passes only for SDK, trial or test licenses and fails for
		/// any other license, whatever its features.
		/// </summary>
		internal static void CheckCanUseMapping()
		{
			CountUsage(1);

			if ( !_isDebug && !_isTrial && !_isTest )
			{
				ReportLicenseFailure( "No valid mapping license found" );
			}
		}

		internal static void CheckCanRebrandMap()
		{
			// CountUsage must come first: on the first call it loads the license and computes
			// _features, which are None until then.
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.Rebrand ) )
			{
				ReportLicenseFailure( "License forbids Map rebranding" );
			}
		}

		internal static void CheckCanUseTruckAttributes()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.TruckAttributes ) )
			{
				ReportLicenseFailure( "No License for truck attributes" );
			}
		}

		internal static void CheckCanUseNavigation()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.Navigation ) )
			{
				ReportLicenseFailure( "No License for using Navigation" );
			}
		}

		internal static void CheckCanUseTraffic()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.Traffic ) )
			{
				ReportLicenseFailure( "No License for using Traffic" );
			}
		}

		internal static void CheckCanGeocode()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.Geocoding ) )
			{
				ReportLicenseFailure( "No valid GeoCode license found" );
			}
		}

		internal static void CheckCanQuery()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.DataQuery ) )
			{
				ReportLicenseFailure( "No valid Query license found" );
			}
		}

		/// <summary>
		/// Routing-type checks count 100 usages each, so they reach both the revalidation limit and
		/// the one-million limit sooner.
		/// </summary>
		internal static void CheckCanRoute()
		{
			CountUsage(100);

			if ( !HasFeaturePermission( _features, LicenseFeature.Routing ) )
			{
				ReportLicenseFailure( "No valid Routing license found" );
			}
		}

		internal static void CheckCanUseRouteFitting()
		{
			CountUsage( 100 );
			if ( !HasFeaturePermission( _features, LicenseFeature.RouteFitting ) )
			{
				ReportLicenseFailure( "No valid Route Fitting license found" );
			}
		}

		/// <summary>
		/// Mapping counts 10 usages per check.
		/// </summary>
		internal static void CheckCanMap()
		{
			CountUsage(10);

			if ( !HasFeaturePermission( _features, LicenseFeature.Mapping ) )
			{
				ReportLicenseFailure( "No valid Mapping license found" );
			}
		}

		internal static void CheckCanUseTransactional()
		{
			CountUsage(10);

			if ( !HasFeaturePermission( _features, LicenseFeature.Transactional ) )
			{
				ReportLicenseFailure( "No valid SyraLor Transactional license found" );
			}
		}

		internal static void CheckCanUseChameleon()
		{
			CountUsage(1);

			if ( !HasFeaturePermission( _features, LicenseFeature.Chameleon ) )
			{
				ReportLicenseFailure( "No valid Chameleon license found" );
			}
		}

		public static void CheckCanUseAlchemy()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.CustomData ) )
			{
				ReportLicenseFailure( "No valid custom data license found" );
			}
		}

		internal static void CheckCanUseTurnPenalties()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.TurnPenalties ) )
			{
				ReportLicenseFailure( "Your license does not allow the use of Turn Penalties." );
			}
		}

		internal static void CheckCanCluster()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.Clustering ) )
			{
				ReportLicenseFailure( "No valid clustering license found" );
			}
		}

		internal static void CheckCanUseGeoStreamClient()
		{
			CountUsage(1);

			if ( !HasFeaturePermission( _features, LicenseFeature.GeoStreamClient ) )
			{
				ReportLicenseFailure( "No valid GeoStream client license found" );
			}
		}

		internal static void CheckCanUseGeoStreamServer()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.GeoStreamServer ) )
			{
				ReportLicenseFailure( "No valid GeoStream server license found" );
			}
		}

		internal static void CheckCanUseGeoFences()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.Geofences ) )
			{
				ReportLicenseFailure( "Your license does not allow the use of GeoFences." );
			}
		}

		internal static void CheckCanUseTimeWindows()
		{
			CountUsage(100);
			if ( !HasFeaturePermission( _features, LicenseFeature.RouteTimeWindows ) )
			{
				ReportLicenseFailure( "Your license does not allow the use of time windows on stops." );
			}
		}

		internal static void CheckCanUseRouteMatrices()
		{
			CountUsage(100);
			if ( !HasFeaturePermission( _features, LicenseFeature.RouteMatrices ) )
			{
				ReportLicenseFailure( "Your license does not allow the use of route matrices." );
			}
		}

		internal static void CheckCanUseSatelliteImagery()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.SatelliteImagery ) )
			{
				ReportLicenseFailure( "Your license does not allow the use of satellite imagery." );
			}
		}

		internal static void CheckCanUseTileLayers()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.TileLayers ) )
			{
				ReportLicenseFailure( "Your license does not allow the use of tile layers." );
			}
		}

		internal static void CheckCanUseReachableAreas()
		{
			CountUsage(1);
			if ( !HasFeaturePermission( _features, LicenseFeature.ReachableAreas ) )
			{
				ReportLicenseFailure( "Your license does not allow the use of reachable areas." );
			}
		}

		public static void CheckCanUseZennetiaSyraLorNavFramework()
		{
			CountUsage(1);
			if( !HasFeaturePermission( _features, LicenseFeature.NavFramework ) )
			{
				ReportLicenseFailure( "Your SyraLor license does not allow the use of Zennetia SyraLor NavFramework" );
			}
		}

		/// <summary>
		/// Every bit is set only when All was granted by a trial or UberLicense and no later field
		/// cleared a bit. The license organization must also pass IsZennetiaLicense.
		/// </summary>
		internal static void CheckCanUseAccessPaths()
		{
			CountUsage(1);
			// Both every feature bit and the Zennetia organization are required.
			if ( !HasFeaturePermission( _features, LicenseFeature.All ) || !isZennetiaOrganization )
			{
				ReportLicenseFailure( "Your SyraLor license does not allow the use of AccessPaths" );
			}
		}

		/// <summary>
		/// Counts one usage through the property getter, so reading CanUseCadastralInformation
		/// anywhere counts as a use.
		/// </summary>
		internal static void CheckCanUseCadastral()
		{
			if( !CanUseCadastralInformation )
			{
				ReportLicenseFailure("Your SyraLor license does not allow the use of cadastral information.");
			}
		}

		private static bool CanUseCadastralInformation
		{
			get
			{
				CountUsage(1);
				return HasFeaturePermission( _features, LicenseFeature.Cadastral );
			}
		}

		internal static bool IsTrial
		{
			get
			{
				return _isTrial;
			}
		}

		internal static bool IsBeta
		{
			get
			{
				return _isBeta;
			}
		}

		/// <summary>
		/// Reports the flag set by the presence of the "SDK" license value.
		/// </summary>
		internal static bool IsSdk
		{
			get
			{
				return _isDebug;
			}
		}

		internal static bool IsTest
		{
			get
			{
				return _isTest;
			}
		}

		/// <summary>
		/// Negative once the trial is past its end. For a non-trial license _trialExpires keeps its
		/// default value, so the result is large and negative.
		/// </summary>
		internal static TimeSpan TrialTimeRemaining
		{
			get
			{
				return _trialExpires - DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Holds the formatted Branding text, or the unformatted template when the license has
		/// none. It is null until the first check runs Init.
		/// </summary>
		internal static string BrandingText
		{
			get
			{
				return _copyrightText;
			}
		}

		static void CurrentDomain_DomainUnload(object sender, EventArgs e)
		{
			CompleteLicenseSetup();
		}

		/// <summary>
		/// Flags over an int: single features use bits 0 to 23, and All = -1 sets every bit.
		/// Packages nest: Standard sits inside Professional, which sits inside Enterprise. Security
		/// sits inside Tracking inside Routing, which AdvancedRouting, Navigation and Optimization
		/// each extend.
		/// </summary>
		[Flags()]
		enum LicenseFeature
		{
			All = -1,
			None = 0,
			Routing = 1,
			Geocoding = 2,
			DataQuery = 4,
			Mapping = 8,
			Chameleon = 16,
			GeoStreamClient = 32,
			GeoStreamServer = 64,
			Navigation = 128,
			Traffic = 256,
			Geofences = 512,
			SatelliteImagery = 1024,
			TileLayers = 2048,
			TruckAttributes = 4096,
			RouteMatrices = 8192,
			TurnPenalties = 16384,
			RouteFitting = 32768,
			CustomData = 65536,
			NavFramework = 131072,
			Cadastral = 262144,
			Transactional = 524288,
			ReachableAreas = 1048576,
			Clustering = 2097152,
			RouteTimeWindows = 4194304,
			Rebrand = 8388608,
			StandardPackage = Routing | Geocoding | DataQuery | Mapping | Chameleon | GeoStreamClient | GeoStreamServer | Navigation | Traffic | Geofences | SatelliteImagery | TileLayers,
			ProfessionalPackage = StandardPackage | TruckAttributes | RouteMatrices | TurnPenalties | RouteFitting | CustomData | NavFramework | Cadastral | Transactional,
			EnterprisePackage = ProfessionalPackage | ReachableAreas | Clustering | RouteTimeWindows | Rebrand,

			SecurityPackage = Geocoding | DataQuery | Mapping,
			TrackingPackage = SecurityPackage | Geofences | Transactional,
			RoutingPackage = TrackingPackage | Routing,
			AdvancedRoutingPackage = RoutingPackage | TurnPenalties | ReachableAreas,
			NavigationPackage = RoutingPackage | Navigation,
			OptimizationPackage = RoutingPackage | RouteMatrices | RouteFitting | RouteTimeWindows,
			LegacyBundle = Geofences | SatelliteImagery | TruckAttributes,
			/// <summary>
			/// Applied when no package or license-type value grants anything. It covers Routing,
			/// Geocoding, DataQuery, Mapping, Geofences, SatelliteImagery, TruckAttributes,
			/// RouteMatrices and RouteTimeWindows, giving the value 4208143.
			/// </summary>
			DefaultPackage = Routing | SecurityPackage | LegacyBundle | RouteMatrices | RouteTimeWindows
		}
	}
}
