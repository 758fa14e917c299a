/*
 * Holds FbOpportunity's callback and metric names, copied from FbOpportunityData.
 */
using System;

public class FbOpportunityState
{
	public Action connectAction;
	public string metricOpenEvent;
	public string metricClickEvent;
}
