/*
 * Input for FbOpportunity. connectAction is assigned after construction, and if it is left null
 * nothing runs on close.
 */
using System;

public class FbOpportunityData
{
	public Action connectAction;
	public string metricOpenEvent;
	public string metricClickEvent;

	public FbOpportunityData(string metricOpenEvent, string metricClickEvent)
	{
		this.metricOpenEvent = metricOpenEvent;
		this.metricClickEvent = metricClickEvent;
	}
}
