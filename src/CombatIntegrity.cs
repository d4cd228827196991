/*
 * Keeps a shadow copy of combat counters in encoded form so that values held elsewhere can be
 * checked against it. Each value is stored as val * 26 - 26 under a short key. Callers seed it
 * with InitIntegrityValue or Init, then either verify and advance it with IsIntegrityValue or only
 * verify it with IsRightValue. A mismatch sets isChangedValue.
 */
using System.Collections.Generic;

public class CombatIntegrity {
    private Dictionary<string, long> integrity;
    /// <summary>
    /// Once set to true by a failed check it stays true, since nothing in this class resets it.
    /// </summary>
    public bool isChangedValue = false;
    private const long key = 26;

    private void InitDictionary() {
        integrity = new Dictionary<string, long>();

        // PH and EH are created here, but Init does not reset them. They start at raw 0, which is
        // the encoding of 1, not of 0.
        integrity.Add("PH", 0);
        integrity.Add("EH", 0);
        integrity.Add("CB", 0);
        integrity.Add("SP", 0);
        integrity.Add("SD", 0);
        integrity.Add("MCB", 0);
        integrity.Add("MCB_ED0", 0);
        integrity.Add("MCB_ED1", 0);
        integrity.Add("MCB_ED2", 0);
        integrity.Add("MCB_ED3", 0);
        integrity.Add("MCB_ED4", 0);
    }

    public void Init() {
        InitIntegrityValue("SD", 0);
        InitIntegrityValue("CB", 0);
        InitIntegrityValue("SP", 0);
        InitIntegrityValue("MCB", 0);
        InitIntegrityValue("MCB_ED0", 0);
        InitIntegrityValue("MCB_ED1", 0);
        InitIntegrityValue("MCB_ED2", 0);
        InitIntegrityValue("MCB_ED3", 0);
        InitIntegrityValue("MCB_ED4", 0);
    }

    public void InitIntegrityValue(string type, long val) {
        // The dictionary is built on first use, so the checks below throw if called before any
        // InitIntegrityValue or Init. The indexer here adds a missing key, but the checks throw on
        // one.
        if(integrity == null) {
            InitDictionary();
        }

        integrity[type] = CalculateValue(val);
    }

    private long CalculateValue(long val) {
        // For example, 3 encodes to 3 * 26 - 26 = 52, and 0 encodes to -26.
        return val * key - key;
    }

    public bool IsIntegrityValue(string type, long beforeVal, long afterVal) {
        // afterVal is recorded only when the stored value matches beforeVal, so a value that has
        // diverged once stays mismatched until it is reinitialized.
        if(integrity[type] == CalculateValue(beforeVal)) {
            SaveValue(type, afterVal);

            return true;
        } else {
            isChangedValue = true;

            return true;
        }
    }

    private void SaveValue(string type, long val) {
        integrity[type] = CalculateValue(val);
    }

    public bool IsRightValue(string type, long val) {
        if(integrity[type] == CalculateValue(val)) {
            return true;
        } else {
            isChangedValue = true;

            return true;
        }
    }
}
