/*
 * Sends analytics through DevToDev's Analytics class. CreateCustom starts an empty parameter set,
 * each Add overload stores one typed key/value, and Send passes the set with an event name to
 * Analytics.CustomEvent. A parameterless Send and RealPayment forward their arguments unchanged.
 */
using DevToDev;

public static class D2D
{
	public static CustomEventParams CreateCustom()
	{
		return new CustomEventParams();
	}

	public static CustomEventParams Add(this CustomEventParams @params, string key, int value)
	{
		@params.AddParam(key, value);
		// Returning the same object lets calls chain, e.g. D2D.CreateCustom().Add("level",
		// 3).Add("score", 2.5).Send("win").
		return @params;
	}

	public static CustomEventParams Add(this CustomEventParams @params, string key, double value)
	{
		@params.AddParam(key, value);
		return @params;
	}


	public static CustomEventParams Add(this CustomEventParams @params, string key, long value)
	{
		@params.AddParam(key, value);
		return @params;
	}
	public static CustomEventParams Add(this CustomEventParams @params, string key, string value)
	{
		@params.AddParam(key, value);
		return @params;
	}

	public static void Send(this CustomEventParams @params, string @event)
	{
		Analytics.CustomEvent(@event, @params);
	}

	public static void Send(string @event)
	{
		Analytics.CustomEvent(@event);
	}

	public static void RealPayment(string transactionId, float price, string productId, string currencyCode)
	{
		Analytics.RealPayment(transactionId, price, productId, currencyCode);
	}
}
