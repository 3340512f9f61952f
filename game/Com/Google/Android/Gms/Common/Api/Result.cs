/*
 * Declares a result interface exposing a Status and a typed callback that receives such results.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		global::Com.Google.Android.Gms.Common.Api.Status getStatus ();
	}
	public interface ResultCallback<R> where R : global::Com.Google.Android.Gms.Common.Api.Result
	{
		void onResult (R arg_Result_1);
	}
}
