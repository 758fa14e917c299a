/*
 * Decides whether a feature is active today from two strings in MM/dd/yyyy form, parsed with the
 * invariant culture. A parse failure is rethrown with the original exception wrapped inside.
 */
using System;
using System.Globalization;

public class ArticleFeatureState {
	private string dateFrom;
	private string dateUntil;
	
	public ArticleFeatureState(string _dateFrom, string _dateUntil){
		this.dateFrom = _dateFrom;
		this.dateUntil = _dateUntil;
	}
	
	public Boolean hasFeature(){
		
		DateTime today = DateTime.Today;
		DateTime fromDate = today;
		DateTime untilDate = today;
		
		
		//Parse FROM
		if(dateFrom != null){
			try{
				fromDate = DateTime.ParseExact(dateFrom, "MM/dd/yyyy", CultureInfo.InvariantCulture);
			}catch(Exception e){
				throw new Exception("Error occurred when parsing a date for 'dateFrom' [" + dateFrom + "]", e);
			}
		}
		
		//Parse UNTIL
		try{
			// dateUntil is required: a null value also ends in the wrapped exception.
			untilDate = DateTime.ParseExact(dateUntil, "MM/dd/yyyy", CultureInfo.InvariantCulture);
		}catch(Exception e){
			throw new Exception("Error occurred when parsing a date for 'dateUntil' [" + dateUntil + "]", e);
		}
		
		// The order check is skipped when fromDate equals today, which includes the case where
		// dateFrom is null.
		if(fromDate.CompareTo(today) != 0 && DateTime.Compare(untilDate, fromDate) < 0){
			throw new Exception("'dateFrom' [" + dateFrom + "] is after 'dateUntil' [" + dateUntil + "].");
		}
		
		// Both bounds are exclusive, so the result is true only strictly after fromDate and
		// strictly before untilDate. A null dateFrom leaves fromDate at today, so the result is
		// false.
		return DateTime.Compare(fromDate, today) < 0 && DateTime.Compare(today, untilDate) < 0;
	}
}
