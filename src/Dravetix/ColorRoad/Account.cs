/*
 * An account type that holds no data; its constructor does nothing.
 */
namespace Dravetix.ColorRoad
{
    public class Account
    {
	    public Account()
	    {
		    
	    }
    }
}
