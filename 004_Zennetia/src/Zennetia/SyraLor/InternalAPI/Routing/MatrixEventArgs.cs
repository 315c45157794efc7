using System;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
    /// <summary>
    /// Event data of FastRouteMatrix.MatrixCalculating and MatrixCalculated: the kind of matrix
    /// and, once it is built, the matrix itself.
    /// </summary>
    public class MatrixEventArgs : EventArgs
    {
        public MatrixEventArgs(IRouteMatrix calculatedMatrix, RouteMatrixType matrixType)
        {
            CalculatedMatrix = calculatedMatrix;
            MatrixType = matrixType;
        }

        /// <summary>The matrix built; always null while it is being calculated.</summary>
        public IRouteMatrix CalculatedMatrix { get; private set; }

        /// <summary>The kind of matrix.</summary>
        public RouteMatrixType MatrixType { get; private set; }
    }
}
