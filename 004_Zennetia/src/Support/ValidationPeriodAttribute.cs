/*
 * Declares how long a license's local and remote validations stay current, and reports which of
 * the two have lapsed by comparing the license's last validation times with the current UTC time.
 */
using System;
using Elrora.Licensing;
using System.Security.Cryptography;

namespace Support
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    sealed internal class ValidationPeriodAttribute : Attribute
    {
        /// <summary>
        /// With the parameterless constructor both periods stay at -1, so a check is against one
        /// millisecond before the last validation and reports expiry unless that time lies in the
        /// future.
        /// </summary>
        double _localPeriod = -1;
        double _remotePeriod = -1;
        public ValidationPeriodAttribute()
        {

        }
        public ValidationPeriodAttribute(double seconds)
        {
            _localPeriod = seconds;
            _remotePeriod = seconds;
        }
        public ValidationPeriodAttribute(double localseconds, double remoteseconds)
        {
            _localPeriod = localseconds;
            _remotePeriod = remoteseconds;
        }
        public double LocalPeriod { get { return _localPeriod; } }
        public double RemotePeriod { get { return _remotePeriod; } }
        [Flags]
        internal enum ValidationState
        {
            None = 0,
            LocalExpired = 1,
            RemoteExpired = 2,
            BothExpired = LocalExpired | RemoteExpired,
        }
        /// <summary>
        /// Each flag is set on its own: the period is added in milliseconds to the matching
        /// timestamp. For example, a local period of 5000 with LocalValidated ten seconds ago gives
        /// LocalExpired.
        /// </summary>
        public ValidationPeriodAttribute.ValidationState GetValidationState(ExtendedLicense license)
        {
            var result = ValidationPeriodAttribute.ValidationState.None;
            var last = license.LocalValidated;
            if (last.AddMilliseconds(LocalPeriod) < DateTime.UtcNow) result |= ValidationPeriodAttribute.ValidationState.LocalExpired;
            if (license.RemoteValidated.AddMilliseconds(RemotePeriod) < DateTime.UtcNow) result |= ValidationPeriodAttribute.ValidationState.RemoteExpired;
            return result;
        }

    }

}
