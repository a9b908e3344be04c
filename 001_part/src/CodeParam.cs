/*
 * Parses the "::" annotation text of script lines into typed, editable parameters, and each of
 * these prints its current value back as Lua source text. GetParamFromLine picks the subclass from
 * the type name. valueLine and valueIndex let CodeHandler.InjectParameters write Value back into
 * the script.
 */
using System.Globalization;
using UnityEngine;

public abstract class CodeParam
{
    public abstract string Value { get; }

    public string label;

    public int valueLine;
    public int valueIndex;

    /// <summary>
    /// Set to the invariant culture on each GetParamFromLine call, so "0.5" parses the same under
    /// any system locale.
    /// </summary>
    static CultureInfo invc;

    static float FParse(string fstr)
    {
        return float.Parse(fstr, NumberStyles.Number, invc);
    }

    public static CodeParam GetParamFromLine(string value, string rest)
    {
        invc = CultureInfo.InvariantCulture;

        // For int_slider("Count", 1, 10), splitting on the brackets gives int_slider and "Count",
        // 1, 10. args[0] is the label, and args[1] and args[2] are min and max; int.Parse accepts
        // the surrounding spaces.
        var splitRest = rest.Split('(', ')');

        var args = splitRest[1].Split(',');
        var type = splitRest[0].Trim();
        CodeParam param = null;

        switch (type)
        {
            case "int_slider":
                param = new IntSliderParam
                {
                    value = int.Parse(value),
                    min = int.Parse(args[1]),
                    max = int.Parse(args[2]),
                };
                break;
            case "float_slider":
                var fparam = new FloatSliderParam
                {
                    value = FParse(value),
                    min = FParse(args[1]),
                    max = FParse(args[2]),
                };
                // A fourth argument sets the slider step; otherwise the step is 0.1.
                fparam.step = args.Length > 3 ? FParse(args[3]) : 0.1f;
                param = fparam;
                break;
            case "float_field":
                param = new FloatFieldParam
                {
                    value = FParse(value),
                };
                break;
            case "int_field":
                param = new IntFieldParam
                {
                    value = int.Parse(value),
                };
                break;
            case "toggle":
                param = new ToggleParam
                {
                    value = bool.Parse(value),
                };
                break;
        }

        // common part
        param.label = args[0].Trim(' ', '"');

        return param;
    }
}

public class FloatSliderParam : CodeParam
{
    public float min;
    public float max;
    public float step;
    public float value;
    /// <summary>
    /// Invariant formatting writes a dot decimal point, which Lua can read.
    /// </summary>
    public override string Value => value.ToString(CultureInfo.InvariantCulture);
}

public class IntSliderParam : CodeParam
{
    public int min;
    public int max;
    public int value;

    public override string Value => value.ToString();
}

public class IntFieldParam : CodeParam
{
    public int value;
    public override string Value => value.ToString();
}
public class FloatFieldParam : CodeParam
{
    public float value;
    public override string Value => value.ToString(CultureInfo.InvariantCulture);
}

public class ToggleParam : CodeParam
{
    public bool value;
    public override string Value
    {
        get
        {
            // Lua literals are lowercase, and bool.ToString would give "True".
            if (value == false) return "false";
            return "true";
        }
    }
}
