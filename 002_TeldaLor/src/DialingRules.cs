/*
 * Turns a phone number as stored in contacts into the digits the PBX should dial, using the
 * dialing-rule settings: outside-line prefix, country and area codes, long-distance and
 * international prefixes, extension lengths and national number lengths. ApplyDialingRulesDefault
 * cleans the number and sends '+' numbers to DialableInternationalFormat and others to
 * DialableNationalFormat, which lean on DialableNationalFormatPlus, ProcessNationalNumber and
 * CheckExtension. ApplyDialingRules does the whole classification in one method. Both return only
 * the cleaned digits when the DialingRules setting is 0 or 1; the first reads its settings once
 * into static fields, the second rereads them on every call.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

namespace TeldaLor
{
    class DialingRules
    {
        #region default dialing rules implementation
        
        /// <summary>
        /// These values are read from settings once, when the class is first touched, and are kept
        /// for the life of the process; only ApplyDialingRules sees later changes to the settings.
        /// </summary>
        private static string no_to_dial_outside_line = Properties.Settings.Default.DialingRulesNumberForOutsideLine;
        private static string my_country_code = Properties.Settings.Default.DialingRulesCountryCode;
        private static string my_area_code = Properties.Settings.Default.DialingRulesAreaCityCode;
        private static string pbx_main_prefix = Properties.Settings.Default.DialingRulesPBXMainPrefix; // for example if prefix is 1 for a branch office then the dialing number being dialed should be 15723. 
        private static string no_to_dial_longdistance_call = Properties.Settings.Default.DialingRulesNumberForLongDistance;
        private static string no_to_dial_international_call = Properties.Settings.Default.DialingRulesNumberForInternational;
        /// <summary>
        /// Both length lists are split on commas, and each entry is parsed with Convert.ToInt32
        /// where it is used, so an entry that is not a whole number throws FormatException at that
        /// point.
        /// </summary>
        private static string[] internal_xtn_len = Properties.Settings.Default.DialingRulesInternalExtensionsLength.Split(',');
        private static string[] national_phone_no_len = Properties.Settings.Default.DialingRulesNationalPhoneNumbersLength.Split(','); // example we might have 10 and 11 digit numbers in its dial plan

        /// <summary>
        /// True when the configured area code begins with 0; this decides whether a 0 is put back
        /// after a country code is stripped.
        /// </summary>
        private static bool IsAreaCodeWithZero = my_area_code.StartsWith("0");
        /// <summary>
        /// The setting is named as a removal, so this flag is its inverse: true means the area code
        /// stays in the dialed number.
        /// </summary>
        private static bool include_area_code_for_call = !Properties.Settings.Default.DialingRulesRemoveAreaCityCode;

        public static string ApplyDialingRulesDefault(string rawPhNo)
        {
            // Cleaning comes first, so the '+' test and every length check see digits only; an
            // empty result, or rule mode 0 or 1, is returned as it is.
            string phNo = CleanTheNo(rawPhNo);
            if (Properties.Settings.Default.DialingRules == 0 || Properties.Settings.Default.DialingRules == 1 || string.IsNullOrEmpty(phNo))
                return phNo;

            string contactPhNo = string.Empty;

            if (phNo.StartsWith("+"))
            {
                contactPhNo = DialableInternationalFormat(phNo.Substring(1)); //Remove the prefix +
            }
            else
            {
                contactPhNo = DialableNationalFormat(phNo,false);
            }
            return contactPhNo;
        }

        //Local PC number with NO "+" prefix assumption is made that it is a valid PC number
        public static string DialableInternationalFormat(string sNumber)
        {
            string contactPhNo = string.Empty;
            string sCountryCode = string.Empty;
            // Only a number strictly longer than the country code is tested for it. Example with
            // country code 33 and an area code starting with 0: 33123456789 gives the national
            // part 123456789, which becomes 0123456789 before the national rules run.
            if (sNumber.Length > my_country_code.Length) // code to find my_country_code prefix on the actual number
            {
                sCountryCode = sNumber.Substring(0, my_country_code.Length);
            }
            if (!string.IsNullOrEmpty(sCountryCode) && sCountryCode == my_country_code)
            {
                string sNationalNumber = sNumber.Substring(my_country_code.Length);
                if (IsAreaCodeWithZero && !sNationalNumber.StartsWith("0") )
                {
                    sNationalNumber = "0" + sNationalNumber;
                }
                contactPhNo = DialableNationalFormat(sNationalNumber, true);
            }
            else
            {
                // A foreign number is dialed as outside prefix, then international prefix, then
                // the digits without '+'; with 9 and 00, the digits 4412345 become 9004412345.
                contactPhNo = no_to_dial_outside_line + no_to_dial_international_call + sNumber;
            }
            return contactPhNo;
        }
      

        /// <summary>
        /// Returns the dialable form of a number without '+'. A true hasPlus marks a number that
        /// came from DialableInternationalFormat, and such a number is handed whole to
        /// DialableNationalFormatPlus. A false hasPlus runs the extension, local and long-distance
        /// checks below.
        /// </summary>
        public static string DialableNationalFormat(string sInputNumber, bool hasPlus)
        {
            string contactPhNo = string.Empty;
                
            string sNumber = sInputNumber;
            int nNumberLen = sNumber.Length;

            // Only the digit count decides an extension: with lengths '4,5', any 4-digit number is
            // returned unchanged.
            if (!hasPlus)
            {
                // check for extensions number ("+" indicated by the programmer)
                if (IsInternalExtension(sNumber))
                {
                    return sNumber; // if internal extension is found return back i.e 123 will be return back means it is internal number
                }
            }
            else //for A Numbers added  with + should directly call DialableInternationalFormat
            {
                if (hasPlus || nNumberLen > MaxNationalNumberLen(national_phone_no_len))
                {
                    return DialableNationalFormatPlus(sNumber, nNumberLen,hasPlus);// return the dialing format if the length of the number is others
                }
            }

            // check for special  rules

            bool bfLongDistance = false; // long distance call flag
            // With the area code kept, a number that begins with the area code and is longer than
            // it goes to ProcessNationalNumber before any length test.
            if (include_area_code_for_call && CheckLocalCall(sNumber, nNumberLen) > 0)
            {
                return ProcessNationalNumber(sNumber);
            }
            // First pass over the national lengths, in list order; the first entry that matches
            // decides the result. An exact length match is a national number. Otherwise, when the
            // area code is removed, a number whose length plus the area code's length equals the
            // entry is a local number. Example: area code 02, lengths 10, removal on, input
            // 12345678 gives 2 + 8 = 10, so unless CheckExtension claims it the result is the
            // outside prefix + 12345678.
            for (int i = 0; i < national_phone_no_len.Length; i++)
            {
                if (nNumberLen == Convert.ToInt32(national_phone_no_len[i]))
                {
                    // With no area code configured, a full-length number cannot be judged local,
                    // so it is dialed as long distance.
                    if (my_area_code.Length == 0) // LD Call but my area code not available
                    {
                        contactPhNo = no_to_dial_outside_line + no_to_dial_longdistance_call + sNumber;
                        return contactPhNo;
                    }
                    return ProcessNationalNumber(sNumber);
                }
                else if (!include_area_code_for_call)
                {
                    if (my_area_code.Length > 0 &&  CheckLocalCall(nNumberLen, Convert.ToInt32(national_phone_no_len[i])))
                    {
                        string sExtension = CheckExtension(sNumber, sInputNumber);
                        if (sExtension != string.Empty)
                        {
                            return sExtension;
                        }
                        contactPhNo = no_to_dial_outside_line + sNumber;
                        return contactPhNo;
                    }
                }
               
            }

            // The second pass repeats the checks after stripping a leading long-distance prefix.
            // The length test runs before the Substring, so a number shorter than the prefix is
            // never cut.
            for (int i = 0; i < national_phone_no_len.Length; i++)
            {
                // handling check for LD call first
                if (nNumberLen == (Convert.ToInt32(national_phone_no_len[i]) + no_to_dial_longdistance_call.Length) && sNumber.Substring(0, no_to_dial_longdistance_call.Length) == no_to_dial_longdistance_call)
                {
                    // The strip changes sNumber and nNumberLen for every later entry of the loop
                    // too, and bfLongDistance records it. Example: with LD prefix 1 and lengths
                    // 10, the 11-digit input 12125550100 becomes 2125550100 and then matches 10.
                    sNumber = sNumber.Substring(no_to_dial_longdistance_call.Length);
                    nNumberLen -= no_to_dial_longdistance_call.Length;
                    bfLongDistance = true;
                }

                if (nNumberLen == Convert.ToInt32(national_phone_no_len[i]))
                {
                    if (my_area_code.Length == 0) // LD Call but my area code not available
                    {
                        contactPhNo = no_to_dial_outside_line + no_to_dial_longdistance_call + sNumber; 
                        return contactPhNo;
                    }
                    return ProcessNationalNumber(sNumber);
                }
                else if (!include_area_code_for_call)
                {
                    if (my_area_code.Length > 0 && CheckLocalCall(nNumberLen, Convert.ToInt32(national_phone_no_len[i])))
                    {
                        string sExtension = CheckExtension(sNumber, sInputNumber);
                        if (sExtension != string.Empty)
                        {
                            return sExtension;
                        }
                        contactPhNo = no_to_dial_outside_line + sNumber;
                        return contactPhNo;
                    }
                }

            }

            // When no length matched, a number that lost its long-distance prefix gets it back
            // together with the outside prefix; any other number is tried as a PBX extension and
            // otherwise gets just the outside prefix.
            if (bfLongDistance)
            {
                contactPhNo = no_to_dial_outside_line + no_to_dial_longdistance_call + sNumber; 
            }
            else
            {
                contactPhNo = CheckExtension(sNumber, sInputNumber);
                if (contactPhNo == string.Empty)
                {
                    contactPhNo = no_to_dial_outside_line + sNumber;
                }
            }
            return contactPhNo;
        }

        /// <summary>
        /// Matches the number against each national length in turn. When hasPlus is false, it first
        /// accepts numbers that already carry outside+LD, LD alone or the outside prefix alone, and
        /// completes the LD-only form with the outside prefix. Example with outside 9, LD 1 and
        /// length 10: 912125550100 is returned as is, and 12125550100 becomes 912125550100.
        /// </summary>
        public static string DialableNationalFormatPlus(string sInputNumber,int nNumberLen,bool hasPlus)
        {
            int totalDialLen = 0;

            for (int i = 0; i < national_phone_no_len.Length; i++)
            {
                if (!hasPlus)
                {
                    totalDialLen = no_to_dial_outside_line.Length + no_to_dial_longdistance_call.Length + Convert.ToInt32(national_phone_no_len[i]) ;
                    if ((nNumberLen == totalDialLen) && sInputNumber.Substring(0, (no_to_dial_outside_line.Length + no_to_dial_longdistance_call.Length)) == (no_to_dial_outside_line + no_to_dial_longdistance_call))
                    {
                        return sInputNumber;
                    }
                    totalDialLen = no_to_dial_longdistance_call.Length + Convert.ToInt32(national_phone_no_len[i]) ;
                    if ((nNumberLen == totalDialLen) && sInputNumber.Substring(0, no_to_dial_longdistance_call.Length) == no_to_dial_longdistance_call)
                    {
                        return no_to_dial_outside_line + sInputNumber;
                    }
                    totalDialLen = no_to_dial_outside_line.Length + Convert.ToInt32(national_phone_no_len[i]) ;
                    if ((nNumberLen == totalDialLen) && sInputNumber.Substring(0, no_to_dial_outside_line.Length) == no_to_dial_outside_line)
                    {
                        return sInputNumber;
                    }
                }

                if (nNumberLen == Convert.ToInt32(national_phone_no_len[i]))
                {
                    return ProcessNationalNumber(sInputNumber);
                }
                if (hasPlus)
                {
                    // A number from a '+' form that is one digit short and lacks the leading 0
                    // used by the area code gets that 0 back before processing: against length 10,
                    // 123456789 becomes 0123456789.
                    if (IsAreaCodeWithZero && (nNumberLen + 1 == Convert.ToInt32(national_phone_no_len[i])) && !sInputNumber.StartsWith("0"))
                    {
                        return ProcessNationalNumber("0" + sInputNumber);
                    }
                }
            }
           
            // Nothing matched, so only the outside prefix is added.
            return (no_to_dial_outside_line + sInputNumber);
        }

        /// <summary>
        /// Decides between a local and a long-distance call for a full national number by whether
        /// the number starts with the configured area code.
        /// </summary>
        public static string ProcessNationalNumber(string sInputNumber)
        {
            int nLen = 0;
            int nInputNumberLen = sInputNumber.Length;
            string contactPhNo = string.Empty;

            // CheckLocalCall returns the area code's length, or 0 when the number does not start
            // with it. An empty area code always gives 0, so every number then falls to the
            // long-distance branches.
            if ((nLen = CheckLocalCall(sInputNumber, nInputNumberLen)) > 0) 
            {
                string strTmp = sInputNumber.Substring(nLen);
                // The digits after the area code are checked against the PBX prefix first; a hit
                // returns the extension instead of an outside call.
                string sExtension = CheckExtension(strTmp, sInputNumber);
                if (sExtension != string.Empty)
                {
                    return sExtension;
                }
                if (include_area_code_for_call)
                {
                    contactPhNo = no_to_dial_outside_line + sInputNumber;
                }
                else
                {
                    contactPhNo = no_to_dial_outside_line + strTmp;
                }
            }
            else if (IsAreaCodeWithZero)   //need to remove 0 IsAreaCodeWithZero: will be recongise in this condition
            {
                // When the long-distance prefix is itself 0 and the number already starts with 0,
                // the 0 is not added twice: 0312345678 becomes the outside prefix + 0312345678,
                // not 00312345678.
                if (no_to_dial_longdistance_call == "0" && sInputNumber.StartsWith("0"))
                {
                    contactPhNo = no_to_dial_outside_line + sInputNumber;
                }
                else 
                {
                    contactPhNo = no_to_dial_outside_line + no_to_dial_longdistance_call + sInputNumber;
                }
            }
            else
            {
                contactPhNo = no_to_dial_outside_line + no_to_dial_longdistance_call + sInputNumber;
            }
            return contactPhNo;
        }

        /// <summary>
        /// Returns the extension part of a number that starts with the PBX main prefix, or an empty
        /// string, which every caller reads as not an extension. Example with prefix 555 and
        /// lengths 4: 5551234 gives 1234. For 55512345 the remainder has 5 digits, no listed
        /// length, and 4 is not above the original's 8 digits, so the last 4 digits, 2345, are
        /// returned.
        /// </summary>
        public static string CheckExtension(string sLocalNumber, string sOriginalNumber)
        {
            string contactPhNo = string.Empty;

            int nLocalLen = sLocalNumber.Length;
            int nOriginalLen = sOriginalNumber.Length;

            if (pbx_main_prefix != null && pbx_main_prefix.Length > 0 && nLocalLen > pbx_main_prefix.Length && sLocalNumber.Substring(0, pbx_main_prefix.Length) == pbx_main_prefix)  //check extension
            {
                int nLenExtn = nLocalLen - pbx_main_prefix.Length;
                int i = 0;
                for (i = 0; i < internal_xtn_len.Length; i++)
                {
                    if (nLenExtn == Convert.ToInt32(internal_xtn_len[i]))
                    {
                        return sLocalNumber.Substring(pbx_main_prefix.Length);
                    }
                }
                int nNumberLengthToRemove = 0;
                int nExtensionLength = MinExtnLen(internal_xtn_len);

                // The first listed extension length is used, not the smallest, unless it exceeds
                // the original number's length; then the smallest length is kept, or the whole
                // number when it is no longer than that.
                if (Convert.ToInt32(internal_xtn_len[0]) > nOriginalLen)
                {
                    if (nOriginalLen > nExtensionLength)
                    {
                        nNumberLengthToRemove = nOriginalLen - nExtensionLength;
                    }
                    else
                    {
                        nNumberLengthToRemove = 0;
                    }
                }
                else
                {
                    nNumberLengthToRemove = nOriginalLen - Convert.ToInt32(internal_xtn_len[0]);
                }
                return sOriginalNumber.Substring(nNumberLengthToRemove);
            }
            return contactPhNo;
        }

        /// <summary>
        /// True when the number plus the area code would make a full national number, meaning a
        /// local number typed without its area code; area code 02 and an 8-digit number match
        /// length 10.
        /// </summary>
        public static bool CheckLocalCall(int nLen, int nNationalNumberLen)
        {
            if (my_area_code.Length + nLen == nNationalNumberLen)
            {
                return true;
            }
            return false;
        }

        public static int CheckLocalCall(string sInputNumber, int nLen)
        {
            if (nLen > my_area_code.Length && sInputNumber.Substring(0, my_area_code.Length) == my_area_code)
            {
                return my_area_code.Length;
            }
            return 0;
        }

        /// <summary>
        /// Gives the largest configured national length, or 10 for an empty list.
        /// </summary>
        public static int MaxNationalNumberLen(string[] national_phone_no_len)
        {
            if (national_phone_no_len.Length == 0)
            {
                return 10;
            }
            int nMax = Convert.ToInt32(national_phone_no_len[0]);
            for (int i = 0; i < national_phone_no_len.Length; i++)
            {
                if (Convert.ToInt32(national_phone_no_len[i]) > nMax)
                {
                    nMax = Convert.ToInt32(national_phone_no_len[i]);
                }
            }
            return nMax;
        }

        /// <summary>
        /// Gives the smallest configured extension length, or 5 for an empty list.
        /// </summary>
        public static int MinExtnLen(string[] internal_xtn_len)
        {
            if (internal_xtn_len.Length == 0)
            {
                return 5;
            }
            int nMin = Convert.ToInt32(internal_xtn_len[0]);
            for (int i = 0; i < internal_xtn_len.Length; i++)
            {
                if (Convert.ToInt32(internal_xtn_len[i]) < nMin)
                {
                    nMin = Convert.ToInt32(internal_xtn_len[i]);
                }
            }
            return nMin;
        }

        /// <summary>
        /// Only the length counts: any number whose digit count equals one of the extension lengths
        /// is treated as internal.
        /// </summary>
        public static bool IsInternalExtension(string sNumber)
        {
            bool bInteral = false;
            for (int i = 0; i < internal_xtn_len.Length; i++)
            {
                if (sNumber.Length == Convert.ToInt32(internal_xtn_len[i]))
                {
                    bInteral = true;
                    break;
                }

            }
            return bInteral;
        }

        #endregion
        #region new dialing rules implementation
        /// <summary>
        /// Rereads every setting on each call and classifies the number as toll-free, '+' number in
        /// or outside the home country, PBX extension, national number without '+', or
        /// international. The country code is made to start with '+' so it can be compared with '+'
        /// numbers directly and, once trimmed, with bare digits.
        /// </summary>
        public static string ApplyDialingRules(string rawPhNo)
        {
            if (Properties.Settings.Default.DialingRules == 0 || Properties.Settings.Default.DialingRules == 1)
                return CleanTheNo(rawPhNo);
            // Dialing prefix for outside line
            string dialingPrefixOutside = Properties.Settings.Default.DialingRulesNumberForOutsideLine;
            string countryCode = Properties.Settings.Default.DialingRulesCountryCode;
            if (!(Properties.Settings.Default.DialingRulesCountryCode).StartsWith("+"))
            {
                countryCode = "+" + Properties.Settings.Default.DialingRulesCountryCode;
            }
            string areaCityCode = Properties.Settings.Default.DialingRulesAreaCityCode;
            // Dial prefix for LD
            string dialingPrefixLongDistance = Properties.Settings.Default.DialingRulesNumberForLongDistance;
            // Dial prefix for INTL
            string dialingPrefixInternational = Properties.Settings.Default.DialingRulesNumberForInternational;
            string internalExtsnLen = Properties.Settings.Default.DialingRulesInternalExtensionsLength;
            string[] phNoLength = Properties.Settings.Default.DialingRulesNationalPhoneNumbersLength.Split(','); // example we might have 10 and 11 digit numbers in its dial plan
            bool dialAreaCode = !(Properties.Settings.Default.DialingRulesRemoveAreaCityCode);


            // Obtain the clean number. With a name beside it, the number is the part in brackets or
            // after the hyphen; a number alone keeps its brackets and hyphens for CleanTheNo.
            string sNumber = rawPhNo;
            if (sNumber.Any(char.IsLetter) && sNumber.Contains("(") && sNumber.Contains(")"))
            {
                 sNumber = sNumber.Substring(sNumber.IndexOf("(") + 1, (sNumber.IndexOf(")") - (sNumber.IndexOf("(") + 1)));

            }
            else if (sNumber.Any(char.IsLetter) && sNumber.Contains("-"))
            {
                 sNumber = sNumber.Split('-')[1];
            }
            string phoneNo = CleanTheNo(sNumber);       // Clean up number format

            string strPattern = @"^\+";
            if (phoneNo.StartsWith("1800")) // Toll Free brand number
            {
                return dialingPrefixOutside + phoneNo;
            }

            if (Regex.IsMatch(phoneNo, strPattern, RegexOptions.IgnoreCase)) // Identify as INTL number
            {
                // The backslash escapes the '+', so the pattern matches a literal plus followed by
                // the country code digits.
                string strCountryPattern = @"^\" + countryCode;
                if (Regex.IsMatch(phoneNo, strCountryPattern, RegexOptions.IgnoreCase)) // Identify as national number in the same country
                {
                    string nationalNo = phoneNo.Substring(countryCode.Length);
                    // An empty area code matches every number here, so all same-country numbers
                    // are then dialed as local.
                    if (nationalNo.StartsWith(areaCityCode)) // Identify local number
                    {
                        if (dialAreaCode)  // Dial area code in number
                                return dialingPrefixOutside + nationalNo;  
                        else
                        {
                            return dialingPrefixOutside + nationalNo.Remove(0, areaCityCode.Length);  // Remove area code in number
                        }
                    }
                    else // long distance number
                    {
                        return dialingPrefixOutside + dialingPrefixLongDistance + nationalNo;

                    }
                }
                else // Place international call
                {
                    return dialingPrefixOutside + dialingPrefixInternational + phoneNo.Substring(1); // Remove the + symbol
                }
            }
            else // Identify as local call
            {
                // Any of the comma-separated extension lengths, e.g. "4,5", marks an extension.
                if (internalExtsnLen.Split(',').Any(len => phoneNo.Length == Convert.ToInt32(len))) // Identify as inline PBX extension
                {
                    return phoneNo;
                }
                else  // Identify as extension or local call to PSTN
                {
                    // Check if number length matches any in the array 
                    string newString = string.Empty;
                    bool blnIdentifiedNationalNo = false;
                    // A number counts as national in three ways: the bare country code followed by
                    // exactly a national length of digits (the code is then stripped), a leading
                    // 0, or a length no greater than some national length. A number that fits none
                    // of these is dialed as international.
                    if (phoneNo.StartsWith(countryCode.TrimStart('+')))
                    {
                        for (int i = 0; i < phNoLength.Length; i++)
                        {
                            if (phoneNo.Length == countryCode.TrimStart('+').Length + Convert.ToInt32(phNoLength[i]))
                            {
                                blnIdentifiedNationalNo = true;
                                newString = phoneNo.Substring(countryCode.Substring(1).Length);
                                break;
                            }
                        }
                    }
                    else if (phoneNo.StartsWith("0"))
                    {
                        blnIdentifiedNationalNo = true;
                        newString = phoneNo;
                    }
                    else
                    {
                        // The first length not below the number's digit count decides, so a short
                        // number such as 5550100 counts as national when 10 is listed.
                        for (int i = 0; i < phNoLength.Length; i++)
                        {
                            if (phoneNo.Length <= Convert.ToInt32(phNoLength[i]))
                            {
                                blnIdentifiedNationalNo = true;
                                if (phoneNo.StartsWith(countryCode.TrimStart('+')))
                                {
                                    newString = phoneNo.Substring(countryCode.TrimStart('+').Length);
                                    break;
                                }
                                else
                                {
                                    newString = phoneNo;
                                    break;
                                }
                            }
                        }
                    }
                    if (blnIdentifiedNationalNo)
                    {
                        // Example with outside 9, area code 212 and length 10: 2125550100 gives
                        // 92125550100, or 95550100 when the area code is removed.
                        if (newString.StartsWith(areaCityCode)) // Identify local number
                        {
                            if (dialAreaCode )  // Dial area code in number
                                return dialingPrefixOutside + newString;
                            else
                                return dialingPrefixOutside + newString.Substring(areaCityCode.Length);
                         }
                        else if (phoneNo.StartsWith("0" + areaCityCode))
                        {
                            // A number written with a 0 before the area code drops that 0 but
                            // keeps the area code, whatever the removal setting says.
                            return dialingPrefixOutside + phoneNo.Substring(1);
                        }
                        else
                        {
                            // For long distance, a number that came with the bare country code is
                            // dialed without it; any other number is dialed as written.
                            if (phoneNo.StartsWith(countryCode.Substring(1)))
                                return dialingPrefixOutside + dialingPrefixLongDistance + newString;
                            else
                                return dialingPrefixOutside + dialingPrefixLongDistance + phoneNo; // long distance number
                        }
                    }
                    else
                    {
                        return dialingPrefixOutside + dialingPrefixInternational + phoneNo;  // Place international call

                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Strips whitespace, dots, brackets, '@' and hyphens but keeps '+' and letters, so '(020)
        /// 555-0100' becomes '0205550100'. A null input makes Regex.Replace throw
        /// ArgumentNullException.
        /// </summary>
        public static string CleanTheNo(string raw_no)
        {
            string regex_pattern = "[\\s\\.()@-]";
            return Regex.Replace(raw_no, regex_pattern, "");
        }
    }
}
