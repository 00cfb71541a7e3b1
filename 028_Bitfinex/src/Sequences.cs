/*
 * Three integer sequences that step on demand, where each class acts as both collection and
 * enumerator through the record interfaces. DoublingSequence feeds AccumulatingSequence, which
 * feeds ValueSequence, and ResourceStrings walks a ValueSequence to mix its key seed. Each step
 * moves an explicit state field forward. GetEnumerator returns the instance itself only on the
 * first call from the creating thread, so every other caller gets its own fresh copy.
 */
using System;
using System.Threading;

internal static partial class Sequences
{
    internal sealed partial class ValueSequence : IRecordCollection<int>, IRecordSource, IRecordEnumerator<int>, IResettable, IRecordReader
    {
        /// <summary>
        /// -2 is a fresh collection, 0 an enumerator not yet started, -3 a step in progress, 1
        /// after a record was produced, and -1 finished. MoveNext returns false for any state other
        /// than 0 or 1.
        /// </summary>
        private int state;
        private int current;
        /// <summary>
        /// Lets GetEnumerator reuse this instance only on the thread that created it.
        /// </summary>
        private int initialThreadId;
        private int value;
        public int SourceValue;
        /// <summary>
        /// Counts down from 7 as records are produced.
        /// </summary>
        private int remaining;
        private IRecordEnumerator<int> inner;

        public ValueSequence(int state)
        {
            this.state = state;
            this.initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Yields at most seven values. Each one is a record from an AccumulatingSequence seeded
        /// with value, XORed with value, then XORed with one constant when its low two bits are
        /// zero, then with another when its low four bits are zero.
        /// </summary>
        bool IRecordReader.MoveNext()
        {
            bool completed = false;
            try
            {
                switch (this.state)
                {
                    // The inner sequence gets value as its SourceValue, which sets how long it
                    // runs.
                    case 0:
                        this.state = -1;
                        this.remaining = 7;
                        AccumulatingSequence source = new AccumulatingSequence(-2);
                        source.SourceValue = this.value;
                        this.inner = ((IRecordCollection<int>)source).GetEnumerator();
                        this.state = -3;
                        break;
                    case 1:
                        this.state = -3;
                        // Checked before the next inner record is pulled, so the seventh record is
                        // still returned and the eighth call ends the sequence.
                        if (this.remaining == 0)
                        {
                            this.Finish();
                            completed = true;
                            return false;
                        }
                        break;
                    default:
                        completed = true;
                        return false;
                }

                // The sequence also ends early if the inner sequence runs out.
                if (this.inner.MoveNext())
                {
                    int next = this.inner.CurrentRecord() ^ this.value;
                    if ((next & 3) == 0)
                    {
                        next = next ^ -2045857824;
                    }
                    this.remaining--;
                    if ((next & 15) == 0)
                    {
                        next = next ^ 1756522497;
                    }
                    this.current = next;
                    this.state = 1;
                    completed = true;
                    return true;
                }

                this.Finish();
                this.inner = null;
                completed = true;
                return false;
            }
            finally
            {
                // completed stays false only when an exception escapes, and Rewind is then called
                // on this instance.
                if (!completed)
                {
                    ((IResettable)this).Rewind();
                }
            }
        }

        private void Finish()
        {
            this.state = -1;
            if (this.inner != null)
            {
                this.inner.Rewind();
            }
        }

        int IRecordEnumerator<int>.CurrentRecord()
        {
            return this.current;
        }

        /// <summary>
        /// Release is not supported and always throws.
        /// </summary>
        void IRecordReader.Release()
        {
            throw new NotSupportedException();
        }

        object IRecordReader.CurrentRecord()
        {
            return this.current;
        }

        /// <summary>
        /// Returns this instance on the first call when it was built with state -2 on the same
        /// thread; any other call gets a new instance in state 0. Either way value is copied from
        /// SourceValue, so SourceValue must be set before enumerating.
        /// </summary>
        IRecordEnumerator<int> IRecordCollection<int>.GetEnumerator()
        {
            ValueSequence sequence;
            if (this.state == -2 && this.initialThreadId == Thread.CurrentThread.ManagedThreadId)
            {
                this.state = 0;
                sequence = this;
            }
            else
            {
                sequence = new ValueSequence(0);
            }
            sequence.value = this.SourceValue;
            return sequence;
        }

        IRecordReader IRecordSource.GetReader()
        {
            return ((IRecordCollection<int>)this).GetEnumerator();
        }
    }

    /// <summary>
    /// Counts from 1 by doubling, with 64 replaced by 5, giving 1, 2, 4, 8, 16, 32, 5, 10, 20, 40,
    /// 80 and so on. Once started it never returns false.
    /// </summary>
    internal sealed class DoublingSequence : IRecordCollection<int>, IRecordSource, IRecordEnumerator<int>, IResettable, IRecordReader
    {
        private int state;
        private int current;
        private int initialThreadId;
        private int value;

        public DoublingSequence(int state)
        {
            this.state = state;
            this.initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// It holds nothing to release, so rewinding does nothing.
        /// </summary>
        void IResettable.Rewind()
        {
        }

        bool IRecordReader.MoveNext()
        {
            switch (this.state)
            {
                case 0:
                    this.state = -1;
                    this.value = 1;
                    break;
                case 1:
                    this.state = -1;
                    this.value += this.value;
                    if (this.value == 64)
                    {
                        this.value = 5;
                    }
                    break;
                // Any state other than 0 or 1, including the fresh -2, gives false.
                default:
                    return false;
            }

            this.current = this.value;
            this.state = 1;
            return true;
        }

        int IRecordEnumerator<int>.CurrentRecord()
        {
            return this.current;
        }

        void IRecordReader.Release()
        {
            throw new NotSupportedException();
        }

        object IRecordReader.CurrentRecord()
        {
            return this.current;
        }

        /// <summary>
        /// Uses the same reuse rule as ValueSequence; no seed is copied because the sequence always
        /// starts at 1.
        /// </summary>
        IRecordEnumerator<int> IRecordCollection<int>.GetEnumerator()
        {
            DoublingSequence sequence;
            if (this.state == -2 && this.initialThreadId == Thread.CurrentThread.ManagedThreadId)
            {
                this.state = 0;
                sequence = this;
            }
            else
            {
                sequence = new DoublingSequence(0);
            }
            return sequence;
        }

        IRecordReader IRecordSource.GetReader()
        {
            return ((IRecordCollection<int>)this).GetEnumerator();
        }
    }

    internal sealed partial class AccumulatingSequence : IRecordCollection<int>, IRecordSource, IRecordEnumerator<int>, IResettable, IRecordReader
    {
        /// <summary>
        /// Uses the same state codes as ValueSequence.
        /// </summary>
        private int state;
        private int current;
        private int initialThreadId;
        /// <summary>
        /// Copied from SourceValue by GetEnumerator; the first record does not decrement it.
        /// </summary>
        private int remaining;
        public int SourceValue;
        /// <summary>
        /// previousTerm and term hold the last two terms, which both feed the next one.
        /// </summary>
        private int previousTerm;
        private int term;
        private IRecordEnumerator<int> inner;
        private int innerCurrent;

        public AccumulatingSequence(int state)
        {
            this.state = state;
            this.initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// The first call yields 1. Each later call decrements remaining and stops at 0; otherwise
        /// it sets the new term from the last two terms, remaining and the last DoublingSequence
        /// value. With SourceValue 3 it yields three records: 1, then (1 + 0 + 2) XOR (838743715 +
        /// 1), then one more before remaining reaches 0. A SourceValue of 0 or less does not reach
        /// 0 until the int wraps, so the caller must limit the length.
        /// </summary>
        bool IRecordReader.MoveNext()
        {
            bool completed = false;
            try
            {
                switch (this.state)
                {
                    case 0:
                        this.state = -1;
                        this.previousTerm = 0;
                        this.term = 1;
                        this.inner = ((IRecordCollection<int>)new DoublingSequence(-2)).GetEnumerator();
                        this.state = -3;
                        break;
                    case 1:
                        this.state = -3;
                        this.remaining = this.remaining - 1;
                        if (this.remaining == 0)
                        {
                            this.Finish();
                            completed = true;
                            return false;
                        }
                        int last = this.term;
                        // Addition binds tighter than XOR, so the sum is XORed with the constant
                        // plus innerCurrent.
                        this.term = last + this.previousTerm + this.remaining ^ 838743715 + this.innerCurrent;
                        this.previousTerm = last;
                        break;
                    default:
                        completed = true;
                        return false;
                }

                if (this.inner.MoveNext())
                {
                    this.innerCurrent = this.inner.CurrentRecord();
                    this.current = this.term;
                    this.state = 1;
                    completed = true;
                    return true;
                }

                this.Finish();
                this.inner = null;
                completed = true;
                return false;
            }
            finally
            {
                if (!completed)
                {
                    ((IResettable)this).Rewind();
                }
            }
        }

        private void Finish()
        {
            this.state = -1;
            if (this.inner != null)
            {
                this.inner.Rewind();
            }
        }

        int IRecordEnumerator<int>.CurrentRecord()
        {
            return this.current;
        }

        void IRecordReader.Release()
        {
            throw new NotSupportedException();
        }

        object IRecordReader.CurrentRecord()
        {
            return this.current;
        }

        /// <summary>
        /// Same reuse rule as the other sequences; SourceValue becomes the countdown in remaining.
        /// </summary>
        IRecordEnumerator<int> IRecordCollection<int>.GetEnumerator()
        {
            AccumulatingSequence sequence;
            if (this.state == -2 && this.initialThreadId == Thread.CurrentThread.ManagedThreadId)
            {
                this.state = 0;
                sequence = this;
            }
            else
            {
                sequence = new AccumulatingSequence(0);
            }
            sequence.remaining = this.SourceValue;
            return sequence;
        }

        IRecordReader IRecordSource.GetReader()
        {
            return ((IRecordCollection<int>)this).GetEnumerator();
        }
    }
}
