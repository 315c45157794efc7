/*
 * Reads the contraction hierarchy server endpoint and behavior flags from the application settings
 * and writes them onto either a Route or an IHierarchyServerConfig through two callbacks. The
 * public ApplyHierarchySettings overloads supply those callbacks, and the config overload discards
 * the behavior flags. The RunPreservingHierarchy overloads apply the settings, run the caller's
 * action, then restore the earlier host name and port in a finally block, even if the action
 * throws. Only host and port are restored, so flags written onto a Route stay in place.
 */
using System;
using System.Configuration;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Util;

namespace Support
{
	/// <summary>
	/// Applies the contraction hierarchy settings from the application configuration
	/// to routes and hierarchy server configurations.
	/// </summary>
	internal class RouteConfiguration
	{
		internal static void RunPreservingHierarchy(Route route, Action action)
		{
			// Wrapping the action as a function that returns null lets the void overload share the
			// generic save-and-restore path.
			RunPreservingHierarchy<object>(route, () =>
			{
				action();
				return null;
			});
		}

		internal static T RunPreservingHierarchy<T>(Route route, Function<T> action)
		{
			// These values are captured before any change so the finally block can restore them: a
			// route at host A, port 80 returns to A:80 after the action even if the settings named
			// B:90.
			string hostName = route.ContractionHierarchyServerHostName;
			int port = route.ContractionHierarchyServerPort;
			try
			{
				ApplyHierarchySettings(route);
				return action();
			}
			finally
			{
				route.ContractionHierarchyServerHostName = hostName;
				route.ContractionHierarchyServerPort = port;
			}
		}

		internal static void RunPreservingHierarchy(IHierarchyServerConfig operation, Action action)
		{
			RunPreservingHierarchy<object>(operation, () =>
			{
				action();
				return null;
			});
		}

		internal static T RunPreservingHierarchy<T>(IHierarchyServerConfig operation, Function<T> action)
		{
			string hostName = operation.ContractionHierarchyServerHostName;
			int port = operation.ContractionHierarchyServerPort;
			try
			{
				ApplyHierarchySettings(operation);
				return action();
			}
			finally
			{
				operation.ContractionHierarchyServerHostName = hostName;
				operation.ContractionHierarchyServerPort = port;
			}
		}

		public static void ApplyHierarchySettings(IHierarchyServerConfig operation)
		{
			ApplyHierarchySettings(
				(host, port) =>
				{
					operation.ContractionHierarchyServerHostName = host;
					operation.ContractionHierarchyServerPort = port;
				},
				IgnoreBehavior);
		}

		public static void ApplyHierarchySettings(Route route)
		{
			ApplyHierarchySettings(
				(host, port) =>
				{
					route.ContractionHierarchyServerHostName = host;
					route.ContractionHierarchyServerPort = port;
				},
				(allowFallback, allowDetour, useHierarchies) =>
				{
					route.UseContractionHierarchies = useHierarchies;
					route.SetContractionHierarchyBehaviorProperties(allowFallback, allowDetour);
				});
		}

		private static void ApplyHierarchySettings(ServerEndpointCallback assignServer, BehaviorCallback applyBehavior)
		{
			string hostName = ConfigurationManager.AppSettings["ContractionHierarchyServerHostName"];
			string portText = ConfigurationManager.AppSettings["ContractionHierarchyServerPort"];
			int port;
			// The endpoint is written only when both keys exist and the port parses as an int;
			// otherwise the target keeps the host and port it already had.
			if (hostName != null && portText != null && int.TryParse(portText, out port))
			{
				assignServer(hostName, port);
			}

			string allowsDetourText = ConfigurationManager.AppSettings["ContractionHierarchyRouteAllowsDetour"];
			string allowsFallbackText = ConfigurationManager.AppSettings["ContractionHierarchyRouteAllowsFallback"];
			string useHierarchiesText = ConfigurationManager.AppSettings["UseContractionHierarchies"];
			bool allowsDetour, allowsFallback, useHierarchies;
			// Behavior is applied only when all three flags parse as booleans. bool.TryParse
			// returns false for a missing value, so one absent or unparseable key skips all three.
			if (allowsDetourText != null && allowsFallbackText != null
				&& bool.TryParse(allowsDetourText, out allowsDetour)
				&& bool.TryParse(allowsFallbackText, out allowsFallback)
				&& bool.TryParse(useHierarchiesText, out useHierarchies))
			{
				applyBehavior(allowsFallback, allowsDetour, useHierarchies);
			}
		}

		/// <summary>
		/// IHierarchyServerConfig targets receive only the endpoint, so this callback ignores the
		/// flags.
		/// </summary>
		private static void IgnoreBehavior(bool allowFallback, bool allowDetour, bool useCH)
		{
		}

		private delegate void BehaviorCallback(bool allowFallback, bool allowDetour, bool useCH);

		private delegate void ServerEndpointCallback(string host, int port);
	}
}
