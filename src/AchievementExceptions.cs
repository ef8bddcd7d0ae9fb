/*
 * Declares two exception types for achievements whose tier or type does not suit an operation,
 * each with the usual three constructors; the parameterless one supplies a fixed default message.
 */
using System;

public class AchievementTierException : Exception{
    public AchievementTierException() : base("Achivement has invalid tier for this operation") { }
    public AchievementTierException(string message) : base(message) { }
    /// <summary>
    /// Keeps the causing exception as InnerException.
    /// </summary>
    public AchievementTierException(string message, Exception inner) : base(message, inner) { }
}

public class AchievementTypeException : Exception {
    public AchievementTypeException() : base("Achivement has invalid type for this operation") { }
    public AchievementTypeException(string message) : base(message) { }
    /// <summary>
    /// Keeps the causing exception as InnerException.
    /// </summary>
    public AchievementTypeException(string message, Exception inner) : base(message, inner) { }
}
