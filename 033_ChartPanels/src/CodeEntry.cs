/*
 * Holds an id, code and name; only the constructor rejects a null code or name, while the public
 * setters do not check.
 */
using System;

internal sealed class CodeEntry
{
    public CodeEntry(int id, string code, string name)
    {
        if (code == null)
            throw new ArgumentNullException(nameof(code));
        if (name == null)
            throw new ArgumentNullException(nameof(name));

        Id = id;
        Code = code;
        Name = name;
    }

    public int Id { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
}
