/*
 * Adapts a Utils.Common.IIdGenerator to the Ecng.Common.IdGenerator base, so each GetNextId call
 * returns the wrapped generator's GetLong value.
 */
using System;

internal sealed class WrappedIdGenerator : Ecng.Common.IdGenerator {

    private readonly Utils.Common.IIdGenerator _idGenerator;

    public WrappedIdGenerator(Utils.Common.IIdGenerator idGenerator) {
        if (idGenerator == null)
            throw new ArgumentNullException(EmbeddedTextResolver.GetString(-1261792198));
        this._idGenerator = idGenerator;
    }

    public override long GetNextId() {
        return this._idGenerator.GetLong();
    }
}
