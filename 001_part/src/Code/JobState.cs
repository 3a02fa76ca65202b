// The state of a report's background calculation, shared between the request that starts it and the callbacks that poll it.
public class JobState
{
    public volatile bool Running;
    public volatile bool Done;
    public volatile string Error;
}
