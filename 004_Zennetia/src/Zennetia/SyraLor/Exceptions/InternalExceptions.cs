/*
 * Numeric error codes, marked Serializable, that run consecutively from 1000 to 1033 because only
 * the first member has an explicit value.
 */
using System;

namespace Zennetia.SyraLor.Exceptions
{
    /// <summary>
    /// Enumeration of Unmanaged internal exceptions
    /// </summary>
    [Serializable]
    enum InternalExceptions
    {
        /// <summary>
        /// This is the only explicit value, so each later member is one more than the one before
        /// it; inserting or reordering members shifts every code below, so new members go at the
        /// end to keep existing numbers stable.
        /// </summary>
        MultiThreadMatrixOddNumberOfStops       = 1000,
        ElroraActivatingError                     ,
        ElroraMakeSerialNumberError               ,
        ElroraRetrieveBuffSizeError               ,
        ElroraGetAdapterInfoError                 ,
        ElroraE_AllowedAlreadySet                 ,
        ElroraE_VersionOrder                      ,
        ElroraRadixInvalid                        ,
        ElroraJacobiDefinedOnlyForOddInt          ,
        ElroraArgumentMustBeOdd                   ,
        /// <summary>
        /// The JSON writer codes start here at 1010 and run to JSONStreamNotWritable at 1019.
        /// </summary>
        JSONNewObjectNotExpected                ,
        JSONWriteEndObjectButNotObject          ,
        JSONNewArrayNotExpected                 ,
        JSONMemberNotExpected                   ,
        JSONWriteEndArrayButNotArray            ,
        JSONIdentifierNotExpected               ,
        JSONIdentifierAlreadyWritten            ,
        JSONIDRefNotExpected                    ,
        JSONValueNotExpected                    ,
        JSONStreamNotWritable                   ,
        /// <summary>
        /// Worked count: this member is 1020, and AuthBadUsername two lines below is 1022.
        /// </summary>
        RouteNonExistantRouteGuid               ,
        PrimitiveValueCannotBeSerialized        ,
        AuthBadUsername                         ,
        AuthBadIPRangeMask                      ,
        GPSDevicePointerNotValid                ,
        AttemptedToFreeNullPointer              ,
        DestinationPointNotOnLink               ,
        OriginPointNotOnLink                    ,
        InvalidToOrFromPoint                    ,
        CannotDetermineLegality                 ,
        InvalidWmsRequest                       ,
        InvalidTileRequestType                  ,
        TileRequestError                        ,
        /// <summary>
        /// This last member is 1033; the trailing comma is legal C#.
        /// </summary>
        DirectionsAngleNotNormalized            ,
    }
}
