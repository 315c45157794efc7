/*
 * Starts and stops the network worker to follow the listening setting, and exposes the worker's
 * status, found devices and scans to callers. The constructor first hooks the settings' change
 * callback to CheckWorker and then runs it once, so a setting that is already on at start creates
 * the worker immediately. Worker status changes are passed on through OnWorkerStatusChanged. When
 * the worker is torn down, the manager itself raises "Stopped.".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Diagnose;

namespace LanraVia.NetDrop
{
    public class DropManager
    {
        DropWorker _worker;
        IDiagnose _diagnose;
        IWorkerPlatform _workerPlatform;

        public event StatusChangedDelegate OnWorkerStatusChanged;

        public DropManager(IWorkerPlatform workerplatform, IDiagnose diagnose = null)
        {
            // Without a given sink, diagnostics go to the console, so later AddEvent calls always
            // have a target.
            if (diagnose == null)
                _diagnose = new ConsoleDiagnose();
            else
                _diagnose = diagnose;

            _workerPlatform = workerplatform;
            _workerPlatform.SettingsInstance.ValueChangedAction = new Action(() => { CheckWorker(); });

            CheckWorker();
        }

        public object SettingsControl => _workerPlatform.SettingsControl();

        public string WorkerStatus => _worker?.Status;

        /// <summary>
        /// With no worker, a fresh empty list is returned, so callers can enumerate without a null
        /// check.
        /// </summary>
        public List<IExternalDataProvider> AvailableDevices => _worker?.Devices ?? new List<IExternalDataProvider>();

        public async Task<bool> Scan(EnumsConsts.eDatatypes datatype)
        {
            if (_worker != null)
                return await _worker.SendBroadcast(datatype);
            else
                _diagnose.AddEvent("DropManager", EventType.Info, "Can't scan because listener not active", false);
            // False covers both the missing worker and a broadcast that returned false.
            return false;
        }

        public void CheckStillSameIP()
        {
            _worker?.UpdateIfIpHasChanged();
        }

        private void CheckWorker()
        {
            // Only the Listening flag creates or drops the worker. A port change while listening
            // falls into the last branch and is only logged.
            if (_worker == null && _workerPlatform.SettingsInstance.Listening)
            {
                _worker = new DropWorker(_workerPlatform.SettingsInstance, _workerPlatform, _diagnose);
                _worker.OnStatusChanged += _worker_OnStatusChanged;
            }
            else if (_worker != null && !_workerPlatform.SettingsInstance.Listening)
            {
                // The handler is detached before disposal, so the disposed worker no longer
                // forwards status through this manager.
                _worker.OnStatusChanged -= _worker_OnStatusChanged;
                _worker.Dispose();
                _worker = null;
                OnWorkerStatusChanged?.Invoke("Stopped.");
            }
            else
                _diagnose.AddEvent("DropManager", EventType.Info, "Listener active: " + _workerPlatform.SettingsInstance.Listening.ToString(), false); 
        }

        private void _worker_OnStatusChanged(string status)
        {
            OnWorkerStatusChanged?.Invoke(status);
        }

        public bool CanNetDrop(Selection select)
        {
            if (_worker == null)
                return false;

            // Database selections qualify even when CanExportSend is false.
            return select.CanExportSend || select.Datatype == EnumsConsts.eDatatypes.Database;
        }
    }
}
