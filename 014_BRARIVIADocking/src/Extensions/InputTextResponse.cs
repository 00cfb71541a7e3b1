/*
 * Pairs a success flag with entered text; neither value is validated here.
 */
using System;

namespace BRARIVIA.Docking.Extensions
{
public class InputTextResponse
{
    public Boolean IsOk { get; set; }

    public String Text { get; set; }
}
}
