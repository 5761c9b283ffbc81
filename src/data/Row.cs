namespace data
{
	/** Indices into the rectangle array DrawWindow returns. */
	public static class Row
	{
		public const int DRAWWINDOW_YL = 2;
		public const int DRAWWINDOW_YH = 6;
		public const int DRAWWINDOW_XH = 7;
		public const int DRAWWINDOW_YE = 8;
		public const int DRAWWINDOW_XL = 9;
	}
}
