/// <summary>
/// Gives other classes the scroller's total page count and current page.
/// </summary>
public class ScreenScroll : PageScrollable<DorviLor.Section, object> {
	public int GetTotalPages(){
		return totalPages;
	}

	public int GetCurrentPage(){
		return currentPage;
	}
}
