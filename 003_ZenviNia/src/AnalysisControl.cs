/// <summary>
/// Holds a set of analysis switches, a number, iteration settings and free text, and turns them
/// into one settings string in ToString. Each flag adds one of two table strings. The header and
/// the label are each wrapped in table strings when set, and a fixed empty form is used when they
/// are empty. A fixed series of further table strings then follows, each one followed by the
/// separator.
/// </summary>
internal class AnalysisControl
{
    internal bool option1;
    internal bool option2;
    internal bool option4;
    internal bool option5;
    internal bool option6;
    internal bool option7;
    internal bool option8;
    internal int number;
    internal bool option9;
    internal bool option10;
    internal bool option11;
    internal bool option12;
    internal bool option13;
    internal IterationSettings iteration;
    internal string header = "";
    internal string label = "";
    internal bool enabled = true;
    internal bool option3 = true;
    internal string text = "";

    public AnalysisControl()
    { }

    public override string ToString()
    {
        string on = StringTable.Get(51412), off = StringTable.Get(51410);
        // The order of this concatenation sets where each flag sits in the output. The text is put
        // in as it is, between option10 and option11, and option11 chooses from its own pair of
        // table strings rather than on/off.
        string settings = (string.IsNullOrEmpty(header) ? StringTable.Get(50692) : StringTable.Get(50842) + header + StringTable.Get(50714)) +
            (enabled ? StringTable.Get(50327) : StringTable.Get(50401)) +
            (option1 ? off : on) +
            (option2 ? on : off) +
            (option3 ? on : off) +
            (option4 ? on : off) +
            (option5 ? on : off) +
            (option6 ? on : off) +
            (option7 ? on : off) +
            (option8 ? on : off) +
            (string.IsNullOrEmpty(label) ? StringTable.Get(64099) : StringTable.Get(51399) + label + StringTable.Get(51446)) +
            (option9 ? on : off) +
            (option10 ? on : off) +
            text +
            (option11 ? StringTable.Get(64025) : StringTable.Get(64020)) +
            (option12 ? on : off) +
            (option13 ? on : off);
        string second = StringTable.Get(64388);
        string third = StringTable.Get(64392);
        string fourth = StringTable.Get(64421);
        string fifth = StringTable.Get(64357);
        string sixth = StringTable.Get(63697);
        string separator = StringTable.Get(63694);
        // The separator follows every part that is added, the last one too, so the result always
        // ends with a separator.
        return settings + separator + second + separator + third + separator + fourth + separator + fifth + separator + sixth + separator;
    }
}
/// <summary>
/// Pairs a mode, which defaults to 1, with a value, which defaults to 30. ToString shows only the
/// value, between two table strings.
/// </summary>
internal class IterationSettings
{
    internal int mode = 1;
    internal int value = 30;

    public IterationSettings()
    { }

    public override string ToString()
    {
        return StringTable.Get(50819) + value.ToString() + StringTable.Get(50874);
    }
}
