/// <summary>
/// Closed sets of named string constants: private constructors leave the static fields as the only
/// AdPlacement and AdTarget instances, and each value holds the same text as its field name, which
/// callers read when they need a plain string.
/// </summary>
public class AdPlacement {
	public string value { get; private set; }

	private AdPlacement(string value) {
		this.value = value;
	}

	public static AdPlacement TopLeft = new AdPlacement("TopLeft");
	public static AdPlacement TopCenter = new AdPlacement("TopCenter");
	public static AdPlacement TopRight = new AdPlacement("TopRight");
	public static AdPlacement Centered = new AdPlacement("Centered");
	public static AdPlacement BottomRight = new AdPlacement("BottomRight");
	public static AdPlacement BottomCenter = new AdPlacement("BottomCenter");
	public static AdPlacement BottomLeft = new AdPlacement("BottomLeft");
}

/// <summary>
/// Same pattern as AdPlacement, with values that name a device kind and a size.
/// </summary>
public class AdTarget {
	public string value { get; private set; }
	
	private AdTarget (string value) {
		this.value = value;
	}
	
	public static AdTarget phone320x50 = new AdTarget("phone320x50");
	public static AdTarget tablet300x250 = new AdTarget("tablet300x250");
	public static AdTarget tablet468x60 = new AdTarget("tablet468x60");
	public static AdTarget tablet728x90 = new AdTarget("tablet728x90");
}
