/*
 * Turns unit and molecular-weight enum values into display text, gives the fixed wavelength
 * limits, and checks quantitation equations typed by the user. QuantEquationValidityChecker runs a
 * fixed sequence of text checks. It checks parenthesis balance and k-constants, then the arguments
 * of A(, R(, T(, Area( and C( calls, and finally a character scan. The first failure stops the
 * sequence and sets the message. Wavelength arguments are checked against the instrument limits,
 * or against a settable display range, and may also be w1 to w4 placeholders when parameterized
 * values are allowed. Component names must be supplied through SetComponentNames before any
 * equation that uses C( can pass.
 */
using System;
using System.Collections.Generic;

using DataStorage.SharedObjects;

using Pegasus.Common.Constants;
namespace Pegasus.Client.Core.CommonUI.PlotHelper
{
    public class CustomUtility
    {
        public static string GetCustomMethodUnitsEnumString(CustomMethodUnitsEnum unitsEnum)
        {
            // Units without a case below produce an empty string. The text is fixed and not
            // localized.
            string unitStr = "";
            switch (unitsEnum) 
            {
            case CustomMethodUnitsEnum.M:
                unitStr = "M";
                break;
            case CustomMethodUnitsEnum.moles_L:
                unitStr = "moles/L";
                break;
            case CustomMethodUnitsEnum.mM:
                unitStr = "mM";
                break;
            case CustomMethodUnitsEnum.µM:
                unitStr = "µM";
                break;
            case CustomMethodUnitsEnum.pmole_µL:
                unitStr = "pmole/µL";
                break;
            case CustomMethodUnitsEnum.nM:
                unitStr = "nM";
                break;
            case CustomMethodUnitsEnum.g_L:
                unitStr = "g/L";
                break;
            case CustomMethodUnitsEnum.mg_L:
                unitStr = "mg/L";
                break;
            case CustomMethodUnitsEnum.µg_L:
                unitStr = "µg/L";
                break;
            case CustomMethodUnitsEnum.g_mL:
                unitStr = "g/mL";
                break;
            case CustomMethodUnitsEnum.mg_mL:
                unitStr = "mg/mL";
                break;
            case CustomMethodUnitsEnum.µg_mL:
                unitStr = "µg/mL";
                break;
            case CustomMethodUnitsEnum.µg_µL:
                unitStr = "µg/µL";
                break;
            case CustomMethodUnitsEnum.ng_µL:
                unitStr = "ng/µL";
                break;
            case CustomMethodUnitsEnum.ng_nL:
                unitStr = "ng/nL";
                break;
            case CustomMethodUnitsEnum.percent:
                unitStr = "%";
                break;
            case CustomMethodUnitsEnum.IU_mL:
                // IU_mL yields "IU" without a volume part.
                unitStr = "IU";
                break;
            }
            return unitStr;
        }

        /// <summary>
        /// Gets the mole weight units as a string represenation. 
        /// </summary>
        public static string GetMoleWeightUnitsEnumString(MoleWeightUnitsEnum unitsEnum)
        {
            string unitStr = "";
            // Unlike the unit strings above, these come from localized resources; unlisted values
            // produce an empty string.
            switch (unitsEnum)
            {
            case MoleWeightUnitsEnum.DaltonsAtomicMass:
                unitStr = Resources.Localization.Strings.strMoleWeightUnitsAtomicMass;
                break;


            case MoleWeightUnitsEnum.Daltons:
                unitStr = Resources.Localization.Strings.strMoleWeightUnitsDaltons;
                break;

            case MoleWeightUnitsEnum.KiloDaltons:
                unitStr = Resources.Localization.Strings.strMoleWeightUnitsKiloDaltons;
                break;
            }
            return unitStr;
        }


        public static void GetInstrumentMinMaxWavelength(out double minWL,out double maxWL)
        {
            // Fixed limits, returned the same way every time, with no instrument query.
            minWL = 220;
            maxWL = 850;
        }


        /// <summary>
        /// Class contains method and members designed to check the validity of the quantitation equation entered
        /// by the user in the custom method settings screen.
        /// </summary>
        public class QuantEquationValidityChecker
        {

            /// <summary>
            /// The only placeholder tokens accepted as wavelength arguments. They are matched after
            /// trimming and are case-sensitive, and only when AllowParameterizedValues is true.
            /// </summary>
            private List<String> m_ValidParameterSpecifiers = new List<String>(new string[] { "w1", "w2", "w3", "w4" });

            public QuantEquationValidityChecker()
            {
                // The readonly limits are assigned through the out parameters, which is allowed in
                // a constructor, so they end up as 220 and 850 rather than their initializers. The
                // display range starts equal to them.
                GetInstrumentMinMaxWavelength(out m_InstrumentMin,out m_InstrumentMax);
                m_StartWavelength = m_InstrumentMin;
                m_StopWavelength = m_InstrumentMax;
            }

            /// <summary>
            /// Holds the caller's list by reference. CheckComponentFunction rejects any C( call
            /// while it is null or empty.
            /// </summary>
            private List<String> m_ComponentNames;

            public bool AllowParameterizedValues
            {
                get { return m_AllowParameterizedValues; }
                set { m_AllowParameterizedValues = value; }
            }

            /// <summary>
            /// When true, numeric wavelengths are checked against StartWavelength and
            /// StopWavelength instead of the instrument limits.
            /// </summary>
            public bool UseDisplayRange
            {
                get { return m_UseDisplayRange; }
                set { m_UseDisplayRange = value; }
            }

            /// <summary>
            /// No check is made that the start is below the stop; an inverted range rejects every
            /// numeric wavelength.
            /// </summary>
            public double StartWavelength
            {
                get { return m_StartWavelength; }
                set { m_StartWavelength = value; }
            }

            public double StopWavelength
            {
                get { return m_StopWavelength; }
                set { m_StopWavelength = value; }
            }

            private double m_StartWavelength = 220;
            private double m_StopWavelength = 750;

            private bool m_UseDisplayRange;
            private bool m_AllowParameterizedValues;

            public void SetComponentNames(List<String> compNames)
            {
                m_ComponentNames = compNames;
            }

            readonly double m_InstrumentMin = 220;
            readonly double m_InstrumentMax = 750;

            public bool CheckEquationValidity(string equation, out string errorMessage)
            {

                // A null equation throws at the length read below. An empty string passes every
                // check and returns true.
                string tmpStr = equation;
                errorMessage = "";

                // Only the counts are compared, so ")(" passes here even though its order is
                // wrong.
                int leftP = 0;
                int rightP = 0;
                for (int i = 0; i < tmpStr.Length; i++)
                {
                    if (tmpStr[i] == '(')
                    {
                        leftP++;
                    }
                    if (tmpStr[i] == ')')
                    {
                        rightP++;
                    }
                }

                if (leftP != rightP)
                {
                    errorMessage = Resources.Localization.Strings.IDS_UnPairedParen;
                    return false;
                }

                // The order matters: CheckComponentFunction runs before CheckOtherInvalidChar, so
                // the component list is known to be non-empty when the latter loops over it.
                if (!CheckParameterizedConstants(tmpStr, out errorMessage))
                {
                    return false;
                }

                if (!CheckOneArgumentFunction(tmpStr, "A(", out errorMessage))
                {
                    return false;
                }

                if (!CheckOneArgumentFunction(tmpStr, "R(", out errorMessage))
                {
                    return false;
                }
                if (!CheckOneArgumentFunction(tmpStr, "T(", out errorMessage))
                {
                    return false;
                }

                if (!CheckAreaFunction(tmpStr, out errorMessage))
                {
                    return false;
                }

                if (!CheckComponentFunction(tmpStr, out errorMessage))
                {
                    return false;
                }

                if (!CheckOtherInvalidChar(tmpStr, out errorMessage))
                {
                    return false;
                }

                // On success errorMessage holds whatever the last check left in it, which for
                // CheckOtherInvalidChar is empty.
                return true;
            }

            private bool CheckOneArgumentFunction(string equation, string function, out string errorMessage)
            {
                // Validates every call of a two-character function token such as "A(" by walking
                // the equation from left to right.
                bool isOk = true;
                bool loopcondition = true;
                int iStart = 0;
                string tmpStr = equation;
                errorMessage = "";

                while (loopcondition && isOk)
                {

                    int iA = -1;
                    int iB = -1;

                    // For "A(260)/A(280)" the first pass finds "A(" at 0 and ")" at 5. The second
                    // pass starts at 6 and finds 7 and 12.
                    iA = tmpStr.IndexOf(function, iStart);

                    if (iA != -1)
                    {
                        // The first ")" after the token ends the argument. A nested call such as
                        // "A((450))" therefore yields "(450", which fails to parse.
                        iB = tmpStr.IndexOf(")", iA);
                    }

                    if (iA == -1)
                    {
                        break;
                    }

                    if (iB == -1)
                    {
                        isOk = false;
                        break;
                    }
                    if (iB <= iA)
                    {
                        isOk = false;
                        break;
                    }

                    // one A() found
                    int iLen = iB - iA - 2;
                    // The length subtracts 2 because the token is always two characters, so
                    // "A(260)" gives the argument "260".
                    string theValue = tmpStr.Substring(iA + 2, iLen);
                    if (theValue.Length == 0)
                    {
                        // An empty argument leaves errorMessage empty, so the generic message
                        // built after the loop is used.
                        isOk = false;
                    }
                    else
                    {
                        // it's a wavelength
                        double aDoubleV = 0;

                        bool argParsable = false;

                        // Parsing uses the current culture. With the default limits, "A(260)"
                        // passes and "A(900)" fails the 220 to 850 check.
                        if (double.TryParse(theValue, out aDoubleV))
                        {
                            // It was a direct wavelength value
                            argParsable = true;
                            if (!m_UseDisplayRange)
                            {
                                isOk = ((aDoubleV <= m_InstrumentMax) && (aDoubleV >= m_InstrumentMin));
                            }
                            else
                            {
                                isOk = ((aDoubleV <= m_StopWavelength) && (aDoubleV >= m_StartWavelength));
                            }
                        }
                        else if (AllowParameterizedValues)
                        {
                            // Not a direct value - could be parameterized
                            isOk = CheckValidParameterSpecifier(theValue);
                        }
                        else
                        {
                            // It was not a parsable value
                            isOk = false;
                        }

                        // Out-of-range numbers get a limits message, from either the instrument
                        // range or the display range. Text that is neither a number nor an
                        // accepted placeholder gets the unparsable-argument message.
                        if (!isOk)
                        {
                            if (argParsable)
                            {
                                if (!m_UseDisplayRange)
                                {
                                    string outErrStrFmt = Resources.Localization.Strings.IDS_InstWavelengthLimitsError;
                                    errorMessage = String.Format(outErrStrFmt, m_InstrumentMin, m_InstrumentMax);
                                }
                                else
                                {
                                    errorMessage = Resources.Localization.Strings.IDS_Wavelength_OutOfDisplayRange;
                                    errorMessage = errorMessage + " ";
                                    errorMessage = errorMessage + m_StartWavelength.ToString() + " nm - ";
                                    errorMessage = errorMessage + m_StopWavelength.ToString() + " nm";
                                }
                            }
                            else
                            {
                                errorMessage = Resources.Localization.Strings.strUnparableArg;
                            }
                        }
                    }
                    if (!isOk)
                        loopcondition = false;
                    // The search resumes after the closing parenthesis, so each call is examined
                    // once.
                    iStart = iB + 1;
                }

                if (!isOk)
                {
                    if (errorMessage.Length == 0)
                    {
                        // Used for a missing ")" or an empty argument. For "A(" the message ends
                        // with "A( )."
                        errorMessage = Resources.Localization.Strings.IDS_InvalidArgInFunction + function + " ).";
                    }
                    return false;
                }
                return true;
            }

            private bool CheckValidParameterSpecifier(string valStr)
            {
                // Leading and trailing spaces are ignored, so " w2 " is accepted while "W2" is
                // not.
                return m_ValidParameterSpecifiers.Contains(valStr.Trim());
            }

            private bool CheckComponentFunction(string equation, out string errorMessage)
            {
                errorMessage = "";

                // Equations without a C( call need no component names.
                if (!equation.Contains("C("))
                {
                    return true;
                }

                if (m_ComponentNames == null || m_ComponentNames.Count == 0)
                {
                    errorMessage = Resources.Localization.Strings.ComponentFunctionAllowedOnly;
                    return false;
                }

                bool isOk = true;
                bool loopcondition = true;
                int iStart = 0;
                string tmpStr = equation;

                while (loopcondition)
                {

                    int iA = -1;
                    int iB = -1;

                    // Each C( call is located like in CheckOneArgumentFunction, with the first ")"
                    // after it ending the name.
                    iA = tmpStr.IndexOf("C(", iStart);

                    if (iA != -1)
                    {
                        iB = tmpStr.IndexOf(")", iA);
                    }

                    if (iA == -1)
                    {
                        break;
                    }

                    if (iB == -1)
                    {
                        isOk = false;
                    }
                    else if (iB <= iA)
                    {
                        isOk = false;
                    }

                    if (!isOk)
                        break;

                    if (iA > -1 && iB > iA)
                    {

                        bool nameFound = false;

                        // component function has a name 
                        string localequation = equation;

                        // An empty argument leaves the name as a single space, which matches only
                        // a component named exactly " ".
                        string compName = " ";
                        int iLen = iB - iA - 2;
                        if (iLen > 0)
                        {
                            compName = localequation.Substring(iA + 2, iLen);
                        }

                        // Verify if the component name is a valid one.
                        for (int j = 0; j < m_ComponentNames.Count; j++)
                        {
                            // The comparison is exact, with no trimming or case folding, so the
                            // text between the parentheses must equal a listed name character for
                            // character.
                            if (compName == m_ComponentNames[j])
                            {
                                nameFound = true;
                                break;
                            }
                        }
                        if (nameFound)
                        {
                            isOk = true;
                        }
                        else
                        {
                            isOk = false;
                        }
                    }

                    if (!isOk)
                        loopcondition = false;
                    iStart = iB + 1;
                }

                if (!isOk)
                {
                    // Every failure here, including a missing ")", reports the same invalid-C
                    // message.
                    errorMessage = Resources.Localization.Strings.IDS_InvalidArgInC;
                    return false;
                }
                return true;
            }

            private bool CheckAreaFunction(string equation, out string errorMessage)
            {
                // Checks each Area( call, which must hold two wavelengths separated by a comma.
                // Each side is validated like a single wavelength argument.
                bool isOk = true;
                bool loopcondition = true;
                int iStarted = 0;
                string tmpStr = equation;
                errorMessage = "";

                while (loopcondition)
                {

                    int iA = -1;
                    int iB = -1;

                    // iStarted is the search position for the next call; the local iStart below is
                    // the offset of the argument inside the current call.
                    iA = tmpStr.IndexOf("Area(", iStarted);

                    if (iA != -1)
                    {
                        iB = tmpStr.IndexOf(")", iA);
                    }

                    if (iA == -1)
                    {
                        break;
                    }
                    if (iB == -1)
                    {
                        isOk = false;
                    }
                    else if (iB <= iA)
                    {
                        isOk = false;
                    }

                    if (!isOk)
                        break;

                    string localequation = equation;

                    // 5 is the length of "Area(". For "Area(340,450)" the argument spans 5 to 11
                    // and reads "340,450".
                    int iStart = iA + 5;
                    int iLen = iB - iStart;
                    string theValue = "";
                    if (iLen > 0)
                    {
                        theValue = localequation.Substring(iStart, iLen);
                    }
                    else
                    {
                        // "Area()" stops here with no message, so the generic invalid-Area message
                        // is used.
                        isOk = false;
                        break;
                    }

                    // something like 340, 450  -- one comma
                    int iComma = theValue.IndexOf(',');
                    // Only the first comma splits the argument. Anything after it, including
                    // further commas, becomes the second value.
                    if (iComma == -1)
                    {
                        isOk = false;
                        errorMessage = Resources.Localization.Strings.IDS_WrongArgInArea;
                        break;
                    }

                    // comma at the beginning                    
                    int atOffset = iComma;
                    if (atOffset == 0)
                    {
                        isOk = false;
                        errorMessage = Resources.Localization.Strings.IDS_WrongArgInArea;
                        break;
                    }

                    // it's the first wavelngth

                    string val = theValue.Substring(0, atOffset);
                    // For "340,450" the first value is "340", the text before the comma at index
                    // 3.
                    double aDoubleV = 0;

                    bool argParsable = false;

                    if (double.TryParse(val, out aDoubleV))
                    {
                        // It was a direct wavelength value
                        argParsable = true;
                        if (!m_UseDisplayRange)
                        {
                            isOk = ((aDoubleV <= m_InstrumentMax) && (aDoubleV >= m_InstrumentMin));
                        }
                        else
                        {
                            isOk = ((aDoubleV <= m_StopWavelength) && (aDoubleV >= m_StartWavelength));
                        }
                    }
                    else if (AllowParameterizedValues)
                    {
                        // Not a direct value - could be parameterized
                        isOk = CheckValidParameterSpecifier(val);
                    }
                    else
                    {
                        // It was not a parsable value
                        isOk = false;
                    }

                    if (!isOk)
                    {
                        if (argParsable)
                        {
                            if (!m_UseDisplayRange)
                            {
                                string outErrStrFmt = Resources.Localization.Strings.IDS_InstWavelengthLimitsError;
                                errorMessage = String.Format(outErrStrFmt, m_InstrumentMin, m_InstrumentMax);
                            }
                            else
                            {
                                errorMessage = Resources.Localization.Strings.IDS_Wavelength_OutOfDisplayRange;
                                errorMessage = errorMessage + " ";
                                errorMessage = errorMessage + m_StartWavelength.ToString() + " nm - ";
                                errorMessage = errorMessage + m_StopWavelength.ToString() + " nm";
                            }
                        }
                        else
                        {
                            errorMessage = Resources.Localization.Strings.strUnparableArg;
                        }
                        break;
                    }
                    // empty number
                    if ((theValue.Length - iComma) == 1)
                    {
                        // Reached when the comma is the last character. For "340," the length is 4
                        // and the comma is at 3, which leaves no second value.
                        isOk = false;
                        errorMessage = Resources.Localization.Strings.IDS_WrongArgInArea;
                        break;
                    }

                    // it's the second wavelngth
                    string val2 = theValue.Substring(iComma + 1);
                    // The second value is validated the same way as the first.
                    double aDoubleV2 = 0;

                    bool argParsable2 = false;

                    if (double.TryParse(val2, out aDoubleV2))
                    {
                        // It was a direct wavelength value
                        argParsable2 = true;
                        if (!m_UseDisplayRange)
                        {
                            isOk = ((aDoubleV2 <= m_InstrumentMax) && (aDoubleV2 >= m_InstrumentMin));
                        }
                        else
                        {
                            isOk = ((aDoubleV2 <= m_StopWavelength) && (aDoubleV2 >= m_StartWavelength));
                        }
                    }
                    else if (AllowParameterizedValues)
                    {
                        // Not a direct value - could be parameterized
                        isOk = CheckValidParameterSpecifier(val2);
                    }
                    else
                    {
                        // It was not a parsable value
                        isOk = false;
                    }

                    if (!isOk)
                    {
                        if (argParsable2)
                        {
                            if (!m_UseDisplayRange)
                            {
                                string outErrStrFmt = Resources.Localization.Strings.IDS_InstWavelengthLimitsError;
                                errorMessage = String.Format(outErrStrFmt, m_InstrumentMin, m_InstrumentMax);
                            }
                            else
                            {
                                errorMessage = Resources.Localization.Strings.IDS_Wavelength_OutOfDisplayRange;
                                errorMessage = errorMessage + " ";
                                errorMessage = errorMessage + m_StartWavelength.ToString() + " nm - ";
                                errorMessage = errorMessage + m_StopWavelength.ToString() + " nm";
                            }
                        }
                        else
                        {
                            errorMessage = Resources.Localization.Strings.strUnparableArg;
                        }
                        break;
                    }

                    if (!isOk)
                        loopcondition = false;
                    // Moves past this call's ")" before the next search.
                    iStarted = iB + 1;
                }

                if (!isOk)
                {
                    if (errorMessage.Length == 0)
                    {
                        errorMessage = Resources.Localization.Strings.IDS_InvalidArgInArea;
                    }
                    return false;
                }
                return true;
            }

            private bool CheckParameterizedConstants(string equation, out string errorMessage)
            {
                // The message is set before any check and is left in place even when true is
                // returned, so callers must rely on the return value.
                errorMessage = Resources.Localization.Strings.IDS_InvalidConstantParam;

                // Constants are only meaningful when parameterized values are allowed; otherwise
                // this check is skipped.
                if (!AllowParameterizedValues)
                {
                    return true;
                }

                //'k' should be followed by a digit and then followed by "" or " " or ")" or "," or "+" or "-" or "/" or "*"
                string endChars = ",) +-/*";
                int index = 0;
                int kindex = 0;
                bool kFound = false;

                while (!kFound)
                {
                    // Every lowercase 'k' anywhere in the equation is checked, whatever surrounds
                    // it.
                    kindex = equation.IndexOf('k', index);
                    if (kindex >= 0)
                    {
                        index = kindex + 1;

                        // A 'k' as the last character is accepted and ends the scan.
                        if (kindex + 1 >= equation.Length)
                        {
                            kFound = true;
                            continue;
                        }

                        kindex++;
                        // A bare 'k' directly followed by an end character is accepted, and the
                        // search continues from that character.
                        if ((endChars.IndexOf(equation[kindex])) >= 0)
                        {
                            index = kindex;
                            continue;
                        }

                        // Anything other than a digit or an end character after 'k', such as '('
                        // or a letter, fails.
                        if (!(char.IsDigit(equation[kindex])))
                        {
                            return false;
                        }

                        if (kindex + 1 >= equation.Length)
                        {
                            kFound = true;
                            continue;
                        }

                        kindex++;
                        // After the single digit, only the end of the text or an end character may
                        // follow. A second digit fails here.
                        if ((endChars.IndexOf(equation[kindex])) >= 0)
                        {
                            index = kindex;
                            continue;
                        }

                        return false;
                    }
                    else
                    {
                        kFound = true;
                    }
                }

                return true;
            }

            private bool CheckOtherInvalidChar(string equation, out string errorMessage)
            {

                // Works on a copy that is rewritten so only tokens the scan below can judge
                // remain.
                string tmpEq = equation;

                // R( and T( calls become A( so that the 'A' rule below also covers them.
                if (tmpEq.Contains("R("))
                {
                    // replace R(450) with A(450)
                    tmpEq = tmpEq.Replace("R(", "A(");
                }
                if (tmpEq.Contains("T("))
                {
                    // replace T(450) with A(450)
                    tmpEq = tmpEq.Replace("T(", "A(");
                }
                if (tmpEq.Contains("C("))
                {
                    // Each known component call, in four spacing forms, is replaced by a number so
                    // the letters of the names are not scanned. m_ComponentNames must not be null
                    // here, which CheckComponentFunction ensures when run first.
                    for (int j = 0; j < m_ComponentNames.Count; ++j)
                    {
                        string testFString = "C(" + m_ComponentNames[j] + ")";

                        if (tmpEq.Contains(testFString))
                        {
                            tmpEq = tmpEq.Replace(testFString, "300");
                        }

                        testFString = "C( " + m_ComponentNames[j] + " )";

                        if (tmpEq.Contains(testFString))
                        {
                            tmpEq = tmpEq.Replace(testFString, "300");
                        }


                        testFString = "C( " + m_ComponentNames[j] + ")";

                        if (tmpEq.Contains(testFString))
                        {
                            tmpEq = tmpEq.Replace(testFString, "300");
                        }


                        testFString = "C(" + m_ComponentNames[j] + " )";

                        if (tmpEq.Contains(testFString))
                        {
                            tmpEq = tmpEq.Replace(testFString, "300");
                        }

                    }
                }


                EquationParser.FunctionFactory fFactory = new EquationParser.FunctionFactory();
                EquationParser.IEquationFunction function = null;
                int numOfLettersForFunction = 0;
                int length = tmpEq.Length;

                // Preset so that any early false return carries the invalid-character message. It
                // is cleared only on success.
                errorMessage = Resources.Localization.Strings.IDS_InvalidCharInEquation;
                for (int i = 0; i < length; ++i)
                {
                    // With parameters allowed, 'k' and 'w' are left to the parameter branch below.
                    if (((tmpEq[i] >= 'A' && tmpEq[i] <= 'Z')
                        || (tmpEq[i] >= 'a' && tmpEq[i] <= 'z'))
                        && !(AllowParameterizedValues && ((tmpEq[i] == 'k') || (tmpEq[i] == 'w'))))
                    {
                        // A letter must begin a function that EquationParser.FunctionFactory
                        // recognizes, or the text "Path()". k and w are excluded when parameters
                        // are allowed and are handled further down.
                        function = null;
                        numOfLettersForFunction = 0;
                        string theValue = tmpEq.Substring(i);
                        fFactory.GetMatchingFunction(theValue, ref function, ref numOfLettersForFunction);
                        if ((function != null) && (numOfLettersForFunction > 0))
                        {
                            // Moves i to the character just after the matched letters, which is
                            // then checked by the rules below.
                            i = i + numOfLettersForFunction;
                        }
                        else
                        {
                            if ((i + 6) <= length)
                            {
                                // "Path()" is matched without regard to case. Adding 4 lands on
                                // its "(", which the rules below accept, and the loop step then
                                // reaches ")".
                                if (theValue.Substring(0, 6).Equals("Path()", StringComparison.OrdinalIgnoreCase))
                                {
                                    i = i + 4;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }

                    // Spaces, dots, commas and parentheses are always accepted.
                    if ((tmpEq[i] != ' ') && (tmpEq[i] != '.') && (tmpEq[i] != ',') && (tmpEq[i] != '(') && (tmpEq[i] != ')'))
                    {
                        // An operator may not end the equation or be directly followed by another
                        // operator. "2*-3" fails, while "2* -3" passes because only adjacent
                        // characters are compared.
                        if ((tmpEq[i] == '+') || (tmpEq[i] == '-') || (tmpEq[i] == '*') || (tmpEq[i] == '/'))
                        {
                            if ((i + 1) >= length)
                            {
                                return false;
                            }
                            if ((tmpEq[i + 1] == '+') || (tmpEq[i + 1] == '-') || (tmpEq[i + 1] == '*') || (tmpEq[i + 1] == '/'))
                            {
                                return false;
                            }
                        }
                        else if (!(tmpEq[i] >= '0' && tmpEq[i] <= '9'))
                        {
                            // An 'A' must be immediately followed by "(".
                            if (tmpEq[i] == 'A')
                            {
                                i++;
                                if ((i < length) && (tmpEq[i] != '('))
                                {
                                    return false;
                                }
                                else if (i >= length)
                                {
                                    return false;
                                }
                            }
                            else if (AllowParameterizedValues && ((tmpEq[i] == 'k') || (tmpEq[i] == 'w')))
                            {
                                // Independent variable tokens - to be used when expression has to be parameterized
                                if (tmpEq[i] == 'k')
                                {
                                    // Constant term - not constrained from parser point of view
                                    continue;
                                }
                                // A 'w' placeholder may not be the last character; a bare 'k' is
                                // accepted without further checks.
                                if ((i + 1) >= length)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }


                }


                // Reached only when every character passed, so the preset error text is cleared.
                errorMessage = "";
                return true;
            }
        }
    }
}
