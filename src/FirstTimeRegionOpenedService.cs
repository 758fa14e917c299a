/*
 * Calls okCallback at once; regionId is ignored and no request is sent.
 */
using System;
using Net;

public class FirstTimeRegionOpenedService : AbstractAPI
{
    public void RegionOpenedJustNow(string regionId, Action okCallback)
    {
        okCallback();
	}
}
