/*
 * Exception for an unsupported data type, reported through its GetErrMsgCode override. Only code
 * in this assembly can construct it, and Dispose forwards its flag to the base.
 */
using GarXface4;
using std;

namespace GarXface.Exceptions
{
  public class UnsupportedDataType : GxException
  {

    internal UnsupportedDataType(){}
    
    internal override string GetErrMsgCode() 
    {
      return "GX_ERR_UNSUPPORTED_DATA_TYPE";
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
