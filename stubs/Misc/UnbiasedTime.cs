// Stand-in for the UnbiasedTime plug-in (a clock that the device's time changes can't move): the machine's clock.
using System;

public class UnbiasedTime
{
	private static readonly UnbiasedTime s_instance = new UnbiasedTime();

	public static UnbiasedTime Instance
	{
		get { return s_instance; }
	}

	public DateTime Now()
	{
		return DateTime.Now;
	}
}
