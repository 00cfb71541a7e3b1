/*
 * Tells whether moving from prevTime to newTime crosses a session, week or month boundary. The
 * IsNew methods use the provider's own schedule, and the IsNewDefault methods use the default one.
 */
namespace BRARIVIA.Core.Models;

using System;

public interface IKnowSession
{
    bool IsNewSession(DateTime prevTime, DateTime newTime);
    bool IsNewWeek(DateTime prevTime, DateTime newTime);
    bool IsNewMonth(DateTime prevTime, DateTime newTime);
    bool IsNewDefaultSession(DateTime prevTime, DateTime newTime);
    bool IsNewDefaultWeek(DateTime prevTime, DateTime newTime);
    bool IsNewDefaultMonth(DateTime prevTime, DateTime newTime);
}
