/*
 * Hands out Guids by index from a list, adding a new Guid only when the counter reaches the end of
 * the list. Clear resets every field and empties the list, and Minimize drops entries at or past
 * the counter.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace ZenviNia.GH
{
    internal class GuidStorage
    {
        internal int mCount = 0, mMax = 0, mStoredMax = 0;
        internal string mSaveList = "";
        internal List<Guid> mIds = new List<Guid>();

        internal Guid getGuid()
        {
            if (mCount == mIds.Count)
                mIds.Add(Guid.NewGuid());
            return mIds[mCount++];
        }

        internal void Clear()
        {
            mStoredMax = mMax = mCount = 0;
            mIds.Clear();
            mSaveList = "";
        }

        internal void Minimize()
        {
            // Keeps only the first mCount ids, the ones already handed out.
            mIds.RemoveRange(mCount, mIds.Count - mCount);
            mMax = mCount;
            mStoredMax = 0;
        }
    }
}
