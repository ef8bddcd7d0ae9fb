/// <summary>
/// Pair of values read through the fields first and second.
/// </summary>
public class Tuple<T1, T2> {
    public readonly T1 first;
    public readonly T2 second;

    public Tuple(T1 first, T2 second) {
        this.first = first;
        this.second = second;
    }
}
