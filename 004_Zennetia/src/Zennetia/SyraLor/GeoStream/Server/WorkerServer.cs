/*
 * Keeps a load score ("unhealthiness") for each worker URL so callers can pick where to send the
 * next request. Each sent request adds 100 and records the time, and each successful response
 * removes 100. A per-instance timer also removes 1 every second, and the score is always clamped
 * to 0–10000. GetHealthiestServer returns the lowest score, breaking ties by the oldest last
 * request. All instances share one static lock, so score updates and selection never interleave.
 */
namespace Zennetia.SyraLor.GeoStream.Server {
    using System;
    using System.Collections.Generic;
    using System.Timers;
    public class WorkerServer {

        public string Url { get; private set; }
        public int Unhealthiness { get; private set; }
        public DateTime LastRequestTime { get; private set; }

        /// <summary>
        /// The timer starts here and fires on a pool thread, which is why the decay goes through
        /// the locked DecreaseUnhealthiness. One unanswered request (score 100) decays back to 0 in
        /// about 100 seconds.
        /// </summary>
        public WorkerServer(string url) {
            Url = url;
            Unhealthiness = 0;
            LastRequestTime = DateTime.MinValue;
            timer = new Timer(HEALTHINESS_DEDUCTION_INTERVAL);
            timer.Elapsed += timer_Elapsed;
            timer.Enabled = true;
        }

        public static WorkerServer GetHealthiestServer(List<WorkerServer> servers) {
            lock ( lockObject ) {
                // An empty list throws ArgumentOutOfRangeException. When score and time both tie,
                // the server earlier in the list is kept.
                var healthiest = servers[0];

                for ( int i = 1; i < servers.Count; ++i ) {
                    var server = servers[i];

                    // && binds tighter than ||, so time is compared only on equal scores. For
                    // scores {100, 0, 0}, the zero-score server with the older LastRequestTime
                    // wins.
                    if ( server.Unhealthiness < healthiest.Unhealthiness || server.Unhealthiness == healthiest.Unhealthiness && server.LastRequestTime < healthiest.LastRequestTime )
                        healthiest = server;
                }

                return healthiest;
            }
        }


        public void OnRequestSent() {
            lock ( lockObject ) {
                LastRequestTime = DateTime.Now;
                IncreaseUnhealthiness(HEALTHINESS_DEDUCTION_PER_REQUEST);
            }
        }

        public void OnSuccessfulResponse() {
            DecreaseUnhealthiness(HEALTHINESS_DEDUCTION_PER_REQUEST);
        }


        private void DecreaseUnhealthiness(int amount) {
            lock ( lockObject ) {
                Unhealthiness = Math.Max(Unhealthiness - amount, 0);
            }
        }

        void IncreaseUnhealthiness(int amount) {
            lock ( lockObject ) {
                Unhealthiness = Math.Min(Unhealthiness + amount, MAX_UNHEALTHINESS);
            }
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e) {
            DecreaseUnhealthiness(HEALTHINESS_DEDUCTION_INTERVAL_AMOUNT);
        }

        Timer timer;

        private static object lockObject = new object();

        private const int MAX_UNHEALTHINESS = 10000;

        // This value tells us how long we should wait before impressively resurecting a server after it gets bogged down
        private const int HEALTHINESS_DEDUCTION_INTERVAL = 1000; // 1 second
        // This value tells us how much unhealthiness a server loses every HEALTHINESS_DEDUCTION_INTERVAL.
        private const int HEALTHINESS_DEDUCTION_INTERVAL_AMOUNT = 1;

        // These values tell us how much unhealthy a request takes up on a server.
        private const int HEALTHINESS_DEDUCTION_PER_REQUEST = 100;
    }
}
