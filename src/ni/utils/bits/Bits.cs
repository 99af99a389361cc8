using System;

namespace ni.utils.bits {
/// <summary>
/// Growable bit set, used for entity component masks.
/// </summary>
public class Bits {
    private ulong[] myWords = new ulong[1];

    public bool get(int index) {
        int word = index >> 6;
        return word < myWords.Length && (myWords[word] & (1UL << (index & 63))) != 0;
    }

    public void set(int index) {
        int word = index >> 6;
        if (word >= myWords.Length) Array.Resize(ref myWords, word + 1);
        myWords[word] |= 1UL << (index & 63);
    }

    public void clear(int index) {
        int word = index >> 6;
        if (word < myWords.Length) myWords[word] &= ~(1UL << (index & 63));
    }

    /// <summary>True when every bit set in other is set here.</summary>
    public bool containsAll(Bits other) {
        for (int i = 0; i < other.myWords.Length; i++) {
            ulong mine = i < myWords.Length ? myWords[i] : 0;
            if ((other.myWords[i] & ~mine) != 0) return false;
        }
        return true;
    }
}
}
