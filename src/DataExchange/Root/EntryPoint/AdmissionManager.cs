/*
 * Tracks, per admission type, which objects hold an admission, and makes a new holder wait while
 * its type is at the configured maximum. RequestAdmission and StopAdmission share one lock and one
 * map from types to holders. Expiry is lazy: no timer runs, and RemoveExpired drops lapsed holders
 * at each pass of a request's loop. A waiting request sleeps on the lock's monitor until
 * StopAdmission frees a holder, the nearest holder is due to lapse, or its deadline passes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DataExchange.Interfaces;
using DataExchange.Types;

namespace DataExchange.Root.EntryPoint
{
    /// <summary>
    /// Lets at most DEMax{type}Admissions objects hold an admission type at once (no limit when
    /// the setting is absent). A hold lasts for the period its delegate gives after its grant or
    /// renewal; a request for a full type waits up to DEProcessAdmissionsTimeout seconds.
    /// </summary>
    public class AdmissionManager : IAdmissionManager
    {
        /// <summary>
        /// Last grant or renewal time in UTC, plus the delegate that gives the holder's period; the
        /// delegate is asked afresh at every expiry check.
        /// </summary>
        private class Admission
        {
            public DateTime Granted;
            public GetAdmissionPeriodDelegate GetPeriod;
        }

        private readonly object syncObj = new object();
        private readonly Dictionary<string, Dictionary<object, Admission>> admissions =
            new Dictionary<string, Dictionary<object, Admission>>();

        public bool RequestAdmission(string admissionType, object admissionObject, GetAdmissionPeriodDelegate getAdmissionPeriod)
        {
            int maxAdmissions = SettingsParser.GetAppSetting<int>("DEMax" + admissionType + "Admissions", int.MaxValue);
            // Both settings are read on each call. The deadline is fixed before the lock is taken,
            // so time spent waiting for the lock counts against the timeout.
            DateTime deadline = DateTime.UtcNow.AddSeconds(
                SettingsParser.GetAppSetting<int>(StringConstants.strDEProcessAdmissionsTimeoutSetting, 60));

            lock (syncObj)
            {
                Dictionary<object, Admission> holders;
                if (!admissions.TryGetValue(admissionType, out holders))
                {
                    holders = new Dictionary<object, Admission>();
                    admissions.Add(admissionType, holders);
                }

                while (true)
                {
                    TimeSpan nextExpiry = RemoveExpired(admissionType, holders);
                    DateTime now = DateTime.UtcNow;

                    Admission admission;
                    // A current holder is renewed in place, even when the type is full, and is
                    // never counted twice.
                    if (holders.TryGetValue(admissionObject, out admission))
                    {
                        admission.Granted = now;
                        admission.GetPeriod = getAdmissionPeriod;
                        return true;
                    }
                    if (holders.Count < maxAdmissions)
                    {
                        holders.Add(admissionObject, new Admission { Granted = now, GetPeriod = getAdmissionPeriod });
                        return true;
                    }

                    TimeSpan wait = deadline - now;
                    if (wait <= TimeSpan.Zero)
                        return false;
                    if (nextExpiry < wait)
                        wait = nextExpiry;
                    // Example: with 60 seconds left to the deadline and a holder lapsing in 5, the
                    // wait is 5 seconds, after which the loop drops that holder and takes its
                    // slot. Wait releases the lock while sleeping, so StopAdmission can run.
                    Monitor.Wait(syncObj, wait);
                }
            }
        }

        public void StopAdmission(string admissionType, object admissionObject)
        {
            lock (syncObj)
            {
                Dictionary<object, Admission> holders;
                // An unknown type or object changes nothing. Only a real removal pulses, which
                // wakes waiters of every type, and each of them rechecks its own type.
                if (admissions.TryGetValue(admissionType, out holders) && holders.Remove(admissionObject))
                    Monitor.PulseAll(syncObj);
            }
        }

        /// <summary>
        /// Drops the holders whose period has run out, and returns the time until the next one
        /// runs out.
        /// </summary>
        private static TimeSpan RemoveExpired(string admissionType, Dictionary<object, Admission> holders)
        {
            TimeSpan nextExpiry = TimeSpan.MaxValue;
            DateTime now = DateTime.UtcNow;
            foreach (KeyValuePair<object, Admission> holder in new List<KeyValuePair<object, Admission>>(holders))
            {
                // Example: a 30-second period granted 12 seconds ago leaves 18 seconds; once the
                // time left reaches zero, the holder is dropped.
                TimeSpan left = holder.Value.GetPeriod(admissionType, holder.Key) - (now - holder.Value.Granted);
                if (left <= TimeSpan.Zero)
                    holders.Remove(holder.Key);
                else if (left < nextExpiry)
                    nextExpiry = left;
            }
            return nextExpiry;
        }
    }
}
