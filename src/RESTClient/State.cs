/*
 * Four request states, implicitly numbered 0 to 3 in declaration order.
 */
namespace RESTClient
{ 
    public enum State
    {
        Idle, 
        Sending,        
        Receiving,
        Done
    }

}
