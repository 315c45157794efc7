/*
 * Tracks whether the app runs activated or as a trial of max_demo_minutes. The constructor records
 * the start time, then assigns the stored user id. The UserId setter splits that id into name,
 * e-mail, serial and device id, and routes the first three through validating setters. Any failed
 * check leaves text in Error, and Ok is true only while Error is empty. Title either returns the
 * plain app title or counts down the trial, and once the trial has run out it calls the supplied
 * callback.
 */
using System;
using LanraVia.Localization;

namespace LanraVia.Helper
{
    public class Activation
    {
        private const double max_demo_minutes = 10;
        private string name;
        private string email;
        private string serial;
        private string deviceid;
        private string saved_deviceid;
        private Action<string> DemoFinishEndApp;

        private DateTime startapp;
        public string Error;

        private char sep = '#';


        public Activation(string userid, string this_deviceid, Action<string> demoendap)
        {
            deviceid = this_deviceid;
            // The trial countdown starts from construction, not from any stored time.
            startapp = DateTime.Now;
            DemoFinishEndApp = demoendap;
            // This runs the parsing setter. It must come after deviceid is set, because the setter
            // compares the saved device id against it.
            UserId = userid;
        }

        public bool Ok { get { return string.IsNullOrEmpty(Error);  } }

        public string Title
        {
            get
            {
                if (Ok) return AppResources.ApplicationTitle;
                // For example, 3.6 minutes after start this gives 6.4, shown as "(Trial 6min)".
                // Once it reaches zero or below, every read of Title invokes the callback and
                // returns an empty string.
                double dif = max_demo_minutes - (DateTime.Now - startapp).TotalMinutes ;
                if (dif>0) 
                    return AppResources.ApplicationTitle + " (Trial " + Math.Round(dif) + "min)";
                DemoFinishEndApp.Invoke(AppResources.DemoMessage);
                return "";
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                // A rejected value is not stored, and the field keeps its previous value. The
                // message is appended to Error with ", ", so several failures accumulate.
                if (value.Trim().Length < 3)
                    HelperX.AddToString(ref Error , ", ", "Name too short");
                else name = value.Trim();
            }
        }

        public string Serial 
        { 
            get { return serial; }
            set
            {
                if (value.Trim().Length <= 2)
                    HelperX.AddToString(ref Error , ", ", "Serial-no wrong format");
                else serial = value.Trim(); 
            }
        }

        public string EMail
        {
            get { return email; }
            set
            {
                if (value.Trim().Length <= 7 || !value.Contains("@") || !value.Contains("."))
                    HelperX.AddToString(ref Error , ", ", "EMail wrong format");
                else email = value.Trim();
            }
        }

        public string UserId 
        { 
            // The fields are joined with '#'. A '#' inside any field yields more than four parts
            // when the id is read back, which lands in the demo branch.
            get { return Encrypt(Name + sep + EMail + sep + Serial + sep + deviceid); }
            set
            {
                string[] all = Decrypt(value).Split(sep);
                // Exactly four parts are required. Anything else, including an empty string, which
                // splits into one part, resets the fields directly without validation and sets the
                // demo status.
                if (all.Length == 4) 
                {
                    Name = all[0];
                    EMail = all[1];
                    Serial = all[2];
                    saved_deviceid = all[3];

                    // An empty current device id skips this check. A mismatch replaces Error
                    // entirely rather than appending to it.
                    if (!string.IsNullOrEmpty(deviceid) && deviceid != saved_deviceid)
                        Error = AppResources.ActivateStatusDemo + "\nDeviceId mismatch, now: " + deviceid + ", saved: " + saved_deviceid;
                } 
                else
                { 
                    name = "";
                    email = ""; 
                    serial = "";
                    saved_deviceid = "";
                    Error = AppResources.ActivateStatusDemo; 
                }
            }
        }

        private string Encrypt(string uid) { return uid; }
        private string Decrypt(string uid) { return uid; }

    }
}
