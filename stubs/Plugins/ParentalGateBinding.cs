// Stands in for the native parental gate plugin's static binding (ParentalGateBinding): Show asks
// an adult's question on the console and Answer, a call of this stand-in only, gives the reply.
using System;
using System.Globalization;

public static class ParentalGateBinding
{
    private static readonly Random random = new Random();
    private static Action<bool> action;

    /// <summary>
    /// Answer to the question last shown; null while no question is pending.
    /// </summary>
    private static string pendingAnswer;

    public static void Init(Action<bool> callback)
    {
        action = callback;
        pendingAnswer = null;
    }

    public static void ChangeAction(Action<bool> callback)
    {
        action = callback;
    }

    /// <summary>
    /// A new question replaces one still pending.
    /// </summary>
    public static void Show()
    {
        int a = random.Next(2, 10);
        int b = random.Next(2, 10);
        pendingAnswer = (a * b).ToString(CultureInfo.InvariantCulture);
        Console.WriteLine("Parental gate: what is " + a + " x " + b + "?");
    }

    /// <summary>
    /// Runs the current action with true only for the right answer, false otherwise, and clears the
    /// question first, so the action may show the gate again. Does nothing with no question pending.
    /// </summary>
    public static void Answer(string answer)
    {
        if (pendingAnswer == null)
        {
            return;
        }

        bool success = answer != null && answer.Trim() == pendingAnswer;
        pendingAnswer = null;

        Action<bool> current = action;
        if (current != null)
        {
            current(success);
        }
    }
}
