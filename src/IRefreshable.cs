/// <summary>
/// Single-method contract for objects that can be told to refresh.
/// </summary>
public interface IRefreshable
{
    void Refresh();
}
