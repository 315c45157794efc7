/*
 * Keeps up to five cloned snapshots of a mark, newest first, so an edit can be reverted. SaveState
 * pushes a clone before each change; UndoLast restores only routes, copying the newest snapshot's
 * route waypoints back onto the mark.
 */
using System.Collections.Generic;
using LanraVia.Localization;

namespace LanraVia.Db
{
    public class UndoEdit
    {
        List<IMarkEx> _lastStates;
        IMarkEx _markex;
        const int _maxSteps = 5;

        internal UndoEdit(IMarkEx markex)
        {
            this._lastStates = new List<IMarkEx>();
            this._markex = markex;
        }

        internal bool CanUndo
        {
            get
            {
                return _lastStates.Count > 0;
            }
        }

        internal void SaveState(IMarkEx markex)
        {
            // The newest snapshot goes to index 0; once there are more than five, the oldest at
            // the end is dropped.
            this._lastStates.Insert(0, markex.Clone);
            if (_lastStates.Count > _maxSteps)
                _lastStates.RemoveAt(_lastStates.Count - 1);
        }

        internal bool UndoLast()
        {
            var result = false;
            if (CanUndo)
            {
                // For any other datatype the call returns false and keeps the snapshot on the
                // stack.
                if (_markex.Datatype == EnumsConsts.eDatatypes.Route)
                {
                    (_markex as RouteEx).RWPs = (_lastStates[0] as RouteEx).RWPs;
                    _lastStates.RemoveAt(0);
                    result = true;
                }
                else
                    result = false;
            }
            return result;
        }
    }
}
