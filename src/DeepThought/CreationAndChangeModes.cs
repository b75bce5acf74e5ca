/*
 * Integer mode constants; ADD and CHANGE are unassigned, so they are zero.
 */
namespace DeepThought
{
	public class CreationMode
	{
		public static int ADD;
		public static int MERGE = 1;
		public static int NO_ADD = 2;
	}

	public class ChangeMode
	{
		public static int CHANGE;
		public static int NO_CHANGE = 1;
	}
}
