/// <summary>
/// Components of a pooled object told before and after it is shown once to the camera while
/// the pools are warmed.
/// </summary>
public interface ILoadPresentMessages
{
    void OnWillPresentForLoad();
    void OnDidPresentForLoad();
}
