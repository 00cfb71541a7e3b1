/*
 * Represents a dialog outcome: the base class carries only the success flag, and its factories
 * build the generic form.
 */
using BRARIVIA.Attributes;

namespace BRARIVIA.Docking.Extensions
{
public class DialogResult
{
    /// <summary>
    /// A failed result leaves Result at its type's default value, such as null or zero.
    /// </summary>
    public static DialogResult<TResult> CreateFail<TResult>()
    {
        return new DialogResult<TResult> {IsOk = false};
    }

    public static DialogResult<TResult> Create<TResult>(TResult result)
    {
        return new DialogResult<TResult> {IsOk = true, Result = result,};
    }


    public bool IsOk { get; set; }
}

public class DialogResult<TResult> : DialogResult
{
    public TResult Result { get; set; }
}
}
