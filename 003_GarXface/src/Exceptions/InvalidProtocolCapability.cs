/*
 * Exception reporting an invalid protocol capability through its GetErrMsgCode override. Only code
 * in this assembly can construct it, and Dispose passes the flag on to the base unchanged.
 */
using GarXface4;
using std;

namespace GarXface.Exceptions
{
  public class InvalidProtocolCapability : GxException
  {

    internal InvalidProtocolCapability(){}
    
    internal override string GetErrMsgCode() 
    {
      return "GX_ERR_INVALID_PROTOCOL_CAPABILTIES";
    }

    protected override void Dispose(bool d)
    {
      if( d )
      {
        try
        {
        }
        finally
        {
          base.Dispose(true);
        }
        return;
      }

      base.Dispose( false );
    }
    

  }
}
