/*
 * Turns an arithmetic formula string into tokens, then into a postfix list through a stack-based
 * precedence pass, and evaluates such lists over decimals. Parse is the entry point. It tokenizes
 * once to record each new marked token with the sign and integer multiplier before it, then
 * tokenizes again inside ToPostfix to build the name list stored in a SettingsSnapshot.
 * FindVariables and Evaluate work on that postfix list, and Evaluate swaps known names for prices
 * before ComputePostfix folds the list on a stack. ParseContext is a separate holder of a depth
 * and a severity setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/*
Разбор формул
сложения, вычитания, умножения, деления и возведения в степень
*/

public sealed class FormulaEvaluator {
    /// <summary>
    /// Decides which tokens ToPostfix and ComputePostfix treat as operators. GetPriority ranks the
    /// first two entries 0, the next two pairs 1 and 2, and the last entry 3.
    /// </summary>
    private static List<string> operators = new List<string>() { EmbeddedStringLoader.Lookup(1805344373), EmbeddedStringLoader.Lookup(1805320950), EmbeddedStringLoader.Lookup(1805352570), EmbeddedStringLoader.Lookup(1805341203), EmbeddedStringLoader.Lookup(1805334813), EmbeddedStringLoader.Lookup(1805328251), EmbeddedStringLoader.Lookup(1805383655) };
    /// <summary>
    /// Holds the same entries as operators; Tokenize uses it only to keep each of these characters
    /// as a one-character token.
    /// </summary>
    private static List<string> singleTokens = new List<string>() { EmbeddedStringLoader.Lookup(1805344373), EmbeddedStringLoader.Lookup(1805320950), EmbeddedStringLoader.Lookup(1805352570), EmbeddedStringLoader.Lookup(1805341203), EmbeddedStringLoader.Lookup(1805334813), EmbeddedStringLoader.Lookup(1805328251), EmbeddedStringLoader.Lookup(1805383655) };

    /// <summary>
    /// Walks the string lazily. A digit starts a number token that also takes the digits, commas
    /// and dots after it. A letter starts a name token that also takes letters, digits and '~'. Any
    /// other character, spaces included, becomes its own one-character token.
    /// </summary>
    private static IEnumerable<string> Tokenize(string expression)
    {
        for (var position = 0; position < expression.Length; position++) {
            var token = expression[position].ToString();

            if (singleTokens.Contains(token) == false) {
                if (Char.IsDigit(expression[position])) {
                    for (var next = position + 1; next < expression.Length; next++) {
                        if ((Char.IsDigit(expression[next]) || expression[next] == ',' || expression[next] == '.') == false) {
                            break;
                        }

                        token += expression[next].ToString();
                    }
                }
                else if (Char.IsLetter(expression[position])) {
                    for (var next = position + 1; next < expression.Length; next++) {
                        if ((Char.IsLetter(expression[next]) || Char.IsDigit(expression[next]) || expression[next] == '~') == false) {
                            break;
                        }

                        token += expression[next].ToString();
                    }
                }
            }

            yield return token;

            // Skips the characters already consumed. With the loop's own increment, a token of
            // length 4 at position 2 moves the next read to position 6.
            position += token.Length - 1;
        }
    }

    /// <summary>
    /// Scans tokens left to right with a pending sign and multiplier. Each new marked token is
    /// recorded with the last integer seen and with whether a subtraction token came since the
    /// previous record.
    /// </summary>
    public SettingsSnapshot Parse(string expression)
    {
        var variables = new Dictionary<string, bool>();
        bool isPositive;
        int multiplier;

        expression = expression.Replace(EmbeddedStringLoader.Lookup(1805383663), EmbeddedStringLoader.Lookup(1805383668));

        var settings = new OrderSpecCollection();
        var tokens = Tokenize(expression).ToList();

        isPositive = true;
        multiplier = 1;
        foreach (var token in tokens) {
            // Only whole-number tokens set the multiplier; a token such as 2.5 fails int.TryParse
            // and leaves it unchanged.
            if (int.TryParse(token, out var number)) {
                multiplier = number;
            }

            if (token == EmbeddedStringLoader.Lookup(1805341203)) {
                isPositive = false;
            }

            // A repeated token keeps the sign and multiplier of its first occurrence, and the
            // pending state is not reset for it. Example: subtraction, 3, times, then a new marked
            // token records (token, 3, false) and the state returns to (1, true).
            if (token.Contains(EmbeddedStringLoader.Lookup(1805383618)) && variables.ContainsKey(token) == false) {
                variables.Add(token, isPositive);
                settings.AddOrderSpec(token, multiplier, isPositive);
                isPositive = true;
                multiplier = 1;
            }
        }

        var snapshot = new SettingsSnapshot();
        // The postfix pass tokenizes the substituted expression again, independently of the tokens
        // above.
        snapshot.SetNames(ToPostfix(expression));
        snapshot.SetFlags(variables);
        snapshot.SetSettings(settings);
        return snapshot;
    }

    /// <summary>
    /// Works as a shunting-yard conversion. Operands go straight to output, and the first operator
    /// entry is always pushed as a group opener. The second entry pops everything down to the
    /// opener and drops both.
    /// </summary>
    private static string[] ToPostfix(string expression)
    {
        var output = new List<string>();
        var stack = new Stack<string>();

        foreach (var token in Tokenize(expression).ToList()) {
            if (operators.Contains(token)) {
                if (stack.Count > 0 && token.Equals(EmbeddedStringLoader.Lookup(1805344373)) == false) {
                    if (token.Equals(EmbeddedStringLoader.Lookup(1805320950))) {
                        // Expects a matching opener on the stack; Stack.Pop throws
                        // InvalidOperationException if the stack runs empty.
                        var top = stack.Pop();

                        while (top != EmbeddedStringLoader.Lookup(1805344373)) {
                            output.Add(top);
                            top = stack.Pop();
                        }
                    }
                    else {
                        // Other operators first pop every stacked operator of equal or higher
                        // priority, so all of them, power included, group left to right. Example:
                        // a, plus, b, times, c gives a b c times plus.
                        while (stack.Count > 0 && GetPriority(token) <= GetPriority(stack.Peek())) {
                            output.Add(stack.Pop());
                        }

                        stack.Push(token);
                    }
                }
                else {
                    stack.Push(token);
                }
            }
            else {
                output.Add(token);
            }
        }

        // Enumerating a Stack yields the top first, so the remaining operators are appended in pop
        // order.
        if (stack.Count > 0) {
            foreach (var rest in stack) {
                output.Add(rest);
            }
        }

        return output.ToArray();
    }

    /// <summary>
    /// Tests whether a single character occurs in a looked-up string, using IndexOf.
    /// </summary>
    private static bool IsSymbol(char symbol)
    {
        var symbols = EmbeddedStringLoader.Lookup(1805383631);

        return symbols.IndexOf(symbol) != -1;
    }

    private static bool IsSpecialSymbol(char symbol)
    {
        var symbols = EmbeddedStringLoader.Lookup(1805383636);

        return symbols.IndexOf(symbol) != -1;
    }

    /// <summary>
    /// Any token not in the operator list gets 4. The opener's 0 stops the popping loop in
    /// ToPostfix from crossing a group boundary.
    /// </summary>
    private static byte GetPriority(string token)
    {
        if (token == EmbeddedStringLoader.Lookup(1805344373) || token == EmbeddedStringLoader.Lookup(1805320950)) {
            return 0;
        }

        if (token == EmbeddedStringLoader.Lookup(1805352570) || token == EmbeddedStringLoader.Lookup(1805341203)) {
            return 1;
        }

        if (token == EmbeddedStringLoader.Lookup(1805334813) || token == EmbeddedStringLoader.Lookup(1805328251)) {
            return 2;
        }

        if (token == EmbeddedStringLoader.Lookup(1805383655)) {
            return 3;
        }

        return 4;
    }

    /// <summary>
    /// Keeps postfix tokens that are not operators and do not parse as a double in the invariant
    /// culture; duplicates stay, one entry per occurrence.
    /// </summary>
    public List<string> FindVariables(string expression)
    {
        var postfix = Parse(expression).GetNames();

        var variables = new List<string>();

        foreach (var token in postfix)
            if (operators.Contains(token) == false) {
                try {
                    Convert.ToDouble(token, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch {
                    variables.Add(token);
                }
            }

        return variables;
    }

    /// <summary>
    /// Replaces each token found in values with its price written in the invariant culture, so
    /// ComputePostfix can parse it back. The result is stamped with the latest Time among the
    /// substituted points; with no match the time stays default(DateTime).
    /// </summary>
    public PricePoint Evaluate(string[] postfix, Dictionary<string, PricePoint> values)
    {
        var tokens = new List<string>();
        var time = new DateTime();
        foreach (var token in postfix) {
            if (values.ContainsKey(token)) {
                var point = values[token];
                var price = point.Price.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (point.Time > time) {
                    time = point.Time;
                }

                tokens.Add(price);
            }
            else {
                tokens.Add(token);
            }
        }

        var result = ComputePostfix(tokens.ToArray());
        return new PricePoint {
            Time = time,
            Price = result
        };
    }

    /// <summary>
    /// Folds a postfix array on a stack of strings. Operands are pushed, each operator pops its
    /// right operand and then its left, and the result is pushed back as an invariant string.
    /// Example: 6, 2, division yields 3.
    /// </summary>
    public decimal ComputePostfix(string[] postfix)
    {
        decimal result;
        // The lock is per instance, so it serializes calls on one evaluator only.
        lock (syncRoot) {
            if (postfix.Length == 1) {
                return Convert.ToDecimal(postfix[0], System.Globalization.CultureInfo.InvariantCulture);
            }

            var queue = new Queue<string>(postfix);
            var token = queue.Dequeue();
            var stack = new Stack<string>();
            for (;;) {
                // Non-operator tokens are pushed unchecked, and a bad one fails later inside the
                // try. This Dequeue sits outside the try, so the array must end with an operator
                // whenever it has more than one token.
                if (operators.Contains(token) == false) {
                    stack.Push(token);
                    token = queue.Dequeue();
                    continue;
                }

                var value = 0M;

                try {
                    if (token == EmbeddedStringLoader.Lookup(1805352570)) {
                        var right = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture);
                        var left = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture);

                        value = right + left;
                    }
                    else if (token == EmbeddedStringLoader.Lookup(1805341203)) {
                        var subtrahend = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture);
                        value = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture) - subtrahend;
                    }
                    else if (token == EmbeddedStringLoader.Lookup(1805334813)) {
                        var right = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture);
                        var left = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture);

                        value = left * right;
                    }
                    else if (token == EmbeddedStringLoader.Lookup(1805328251)) {
                        var divisor = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture);
                        value = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture) / divisor;
                    }
                    else if (token == EmbeddedStringLoader.Lookup(1805383655)) {
                        var exponent = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture);
                        var basis = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture);
                        // Power goes through double. A NaN or out-of-range result makes
                        // Convert.ToDecimal throw, and the catch turns that into 0.
                        value = Convert.ToDecimal(Math.Pow(Convert.ToDouble(basis, System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(exponent, System.Globalization.CultureInfo.InvariantCulture)));
                    }
                }
                catch (Exception exception) {
                    // Any failure, such as division by zero or too few operands, is printed, and 0
                    // is pushed in place of the result.
                    Console.WriteLine(exception);
                }

                stack.Push(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (queue.Count <= 0) {
                    break;
                }

                token = queue.Dequeue();
            }

            // The last pushed value is the answer; any operands left below it are ignored.
            result = Convert.ToDecimal(stack.Pop(), System.Globalization.CultureInfo.InvariantCulture);
        }

        return result;
    }

    private readonly object syncRoot = new object();
}

/// <summary>
/// Holds a depth and a ValidationMessage.Severity value; the constructor routes both through the
/// setters.
/// </summary>
internal sealed class ParseContext {
    public ParseContext(int depth, ValidationMessage.Severity config)
    {
        SetDepth(depth);
        SetConfig(config);
    }

    public ValidationMessage.Severity GetConfig()
    {
        return config;
    }

    public void SetConfig(ValidationMessage.Severity value)
    {
        config = value;
    }

    public int GetDepth()
    {
        return depth;
    }

    public void SetDepth(int value)
    {
        depth = value;
    }

    private ValidationMessage.Severity config;
    
    private int depth;
}
