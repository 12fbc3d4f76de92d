/*
 * Checks one field value against the rules of its field definition, and tests whether a value
 * would duplicate existing rows. Validate first enforces the required rule. For a non-null value
 * it picks the checks by the value's type and casts the field to the matching field class to read
 * its bounds. Each failed rule reports an error through modErrorHandling with a limit label, the
 * limit and the field name, then returns false, so the first failure ends the check and at most
 * one error is raised per call. AreValueUnique runs a count query through the persistence context.
 */
using System;
using dmsHelper;

namespace renvevex
{
    class CColumnValueValidator
    {

        /// <summary>
        /// Bounds are inclusive: a value equal to a maximum or minimum passes, since only &gt; and
        /// &lt; fail. The maximum is always tested before the minimum.
        /// </summary>
        public bool Validate(dmsHelper.IPersistContext poPersistCtx, IField poField, IFieldValue poFieldValue)
        {
            //Check if Required
            CFieldSmallText oSmallTextField = null;
            // Typed references for each case; each case fills only its own field and value pair.
            CFieldInteger oIntField = null;
            CFieldCurrency oCurField = null;
            CFieldDouble oDoubleField = null;
            CFieldDate oDateField = null;
            CFieldDateTime oDateTimeField = null;
            CFieldTime oTimeField = null;

            CStringValue oStringValue = null;
            CIntegerValue oIntValue = null;
            CCurrencyValue oCurValue = null;
            CDoubleValue oDoubleValue = null;
            CDateValue oDateValue = null;
            CDateTimeValue oDateTimeValue = null;
            CTimeValue oTimeValue = null;

            // A required field with a null value fails with 8199 and the field name. A null value
            // on an optional field skips every range check and returns true.
            if ((poField.IsRequired == true) && (poFieldValue.IsNullValue == true))
            {
                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_CANNOT_BE_NULL, "CColumnValueValidator:Validate method", new string[] { poField.FieldName });
                return false;
            }

            if (poFieldValue.IsNullValue == false)
            {
                // The case is chosen by the value's type, not the field's, so the field must be of
                // the class that case casts to; a mismatched pair throws InvalidCastException.
                // Value types with no case pass unchecked.
                switch (poFieldValue.FieldValueType)
                {
                    // String values are checked by length only, never by content.
                    case FieldValueTypeEnum.vtString:
                        //Check this value against the Field Definition
                        if (poField.FieldType == DBFieldTypeEnum.ftSmallText)
                        {
                            oSmallTextField = (CFieldSmallText)poField;
                            oStringValue = (CStringValue)poFieldValue;

                            // Length counts the string's chars. Example: with MaxLength 10, an
                            // 11-character value raises 8197 with MaxLength, 10 and the field
                            // name.
                            if ((oSmallTextField.MaxLengthSet == true) && (oStringValue.Value.Length > oSmallTextField.MaxLength))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_ABOVE_MAX_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "MaxLength", oSmallTextField.MaxLength.ToString(), poField.FieldName });
                                return false;
                            }
                            // MinLength is consulted only once the maximum has passed; a
                            // 2-character value against MinLength 3 raises 8198.
                            if ((oSmallTextField.MinLengthSet == true) && (oStringValue.Value.Length < oSmallTextField.MinLength))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_BELOW_MIN_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "MinLength", oSmallTextField.MinLength.ToString(), poField.FieldName });
                                return false;
                            }
                        }
                        else if (poField.FieldType == DBFieldTypeEnum.ftLargeText)
                        {
                            // Large text follows the same length rules as small text, and string
                            // values on any other field type are not length-checked.
                            CFieldLargeText oLargeTextField = (CFieldLargeText)poField;
                            oStringValue = (CStringValue)poFieldValue;

                            if ((oLargeTextField.MaxLengthSet == true) && (oStringValue.Value.Length > oLargeTextField.MaxLength))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_ABOVE_MAX_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "MaxLength", oLargeTextField.MaxLength.ToString(), poField.FieldName });
                                return false;
                            }
                            if ((oLargeTextField.MinLengthSet == true) && (oStringValue.Value.Length < oLargeTextField.MinLength))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_BELOW_MIN_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "MinLength", oLargeTextField.MinLength.ToString(), poField.FieldName });
                                return false;
                            }
                        }
                        break;
                    case FieldValueTypeEnum.vtInteger:
                        {
                            oIntField = (CFieldInteger)poField;
                            oIntValue = (CIntegerValue)poFieldValue;
                            if (!oIntValue.IsNullValue)
                            {
                                // Example: with MaxValue 100, the value 101 fails with 8197 while
                                // 100 passes.
                                if ((oIntField.MaxValueSet == true) && (oIntValue.Value > oIntField.MaxValue))
                                {
                                    modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_ABOVE_MAX_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Max value", oIntField.MaxValue.ToString(), poField.FieldName });
                                    return false;
                                }
                                if ((oIntField.MinValueSet == true) && (oIntValue.Value < oIntField.MinValue))
                                {
                                    modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_BELOW_MIN_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Min value", oIntField.MinValue.ToString(), poField.FieldName });
                                    return false;
                                }
                            }
                            break;
                        }
                    case FieldValueTypeEnum.vtCurrency:
                        {
                            oCurField = (CFieldCurrency)poField;
                            oCurValue = (CCurrencyValue)poFieldValue;
                            if ((oCurField.MaxValueSet == true) && (oCurValue.Value > oCurField.MaxValue))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_ABOVE_MAX_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Max value", oCurField.MaxValue.ToString(), poField.FieldName });
                                return false;
                            }
                            if ((oCurField.MinValueSet == true) && (oCurValue.Value < oCurField.MinValue))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_BELOW_MIN_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Min value", oCurField.MinValue.ToString(), poField.FieldName });
                                return false;
                            }
                            break;
                        }
                    case FieldValueTypeEnum.vtDouble:
                        {
                            oDoubleField = (CFieldDouble)poField;
                            oDoubleValue = (CDoubleValue)poFieldValue;
                            // Compared directly as doubles, so a NaN value fails neither test,
                            // because every comparison with NaN is false.
                            if ((oDoubleField.MaxValueSet == true) && (oDoubleValue.Value > oDoubleField.MaxValue))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_ABOVE_MAX_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Max value", oDoubleField.MaxValue.ToString(), poField.FieldName });
                                return false;
                            }
                            if ((oDoubleField.MinValueSet == true) && (oDoubleValue.Value < oDoubleField.MinValue))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_BELOW_MIN_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Min value", oDoubleField.MinValue.ToString(), poField.FieldName });
                                return false;
                            }
                            break;
                        }
                    // The date, time and datetime cases differ only in the classes they cast to.
                    // Each compares Value with the field's MaxDate and MinDate when those are set.
                    case FieldValueTypeEnum.vtDate:
                        {
                            oDateField = (CFieldDate)poField;
                            oDateValue = (CDateValue)poFieldValue;
                            if ((oDateField.MaxDateSet == true) && (oDateValue.Value > oDateField.MaxDate))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_ABOVE_MAX_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Max date", oDateField.MaxDate.ToString(), poField.FieldName });
                                return false;
                            }
                            if ((oDateField.MinDateSet == true) && (oDateValue.Value < oDateField.MinDate))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_BELOW_MIN_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Min date", oDateField.MinDate.ToString(), poField.FieldName });
                                return false;
                            }
                            break;

                        }
                    case FieldValueTypeEnum.vtTime:
                        {
                            oTimeField = (CFieldTime)poField;
                            oTimeValue = (CTimeValue)poFieldValue;
                            // Time fields use the MaxDate and MinDate bounds and report the same
                            // Max date and Min date labels as date fields.
                            if ((oTimeField.MaxDateSet == true) && (oTimeValue.Value > oTimeField.MaxDate))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_ABOVE_MAX_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Max date", oTimeField.MaxDate.ToString(), poField.FieldName });
                                return false;
                            }
                            if ((oTimeField.MinDateSet == true) && (oTimeValue.Value < oTimeField.MinDate))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_BELOW_MIN_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Min date", oTimeField.MinDate.ToString(), poField.FieldName });
                                return false;
                            }
                            break;

                        }
                    case FieldValueTypeEnum.vtDateTime:
                        {
                            oDateTimeField = (CFieldDateTime)poField;
                            oDateTimeValue = (CDateTimeValue)poFieldValue;
                            if ((oDateTimeField.MaxDateSet == true) && (oDateTimeValue.Value > oDateTimeField.MaxDate))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_ABOVE_MAX_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Max date", oDateTimeField.MaxDate.ToString(), poField.FieldName });
                                return false;
                            }
                            if ((oDateTimeField.MinDateSet == true) && (oDateTimeValue.Value < oDateTimeField.MinDate))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.DMS_VALUE_BELOW_MIN_ALLOWED_RANGE, "CColumnValueValidator:Validate method", new string[] { "Min date", oDateTimeField.MinDate.ToString(), poField.FieldName });
                                return false;
                            }
                            break;
                        }
                }
            }
            // Reached when the value is null on an optional field, every applicable bound held, or
            // the value type has no case.
            return true;
        }


        /// <summary>
        /// Returns true when no row in psEntitySchemaName matches the psDuplicateValueSQL
        /// condition.
        /// </summary>
        public bool AreValueUnique(dmsHelper.IPersistContext poPersistCtx, string psEntitySchemaName, string psDuplicateValueSQL)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // Both arguments go into the SQL text as given, so psEntitySchemaName must be a name
            // the FROM clause accepts and psDuplicateValueSQL a complete condition, e.g. Code =
            // 'A1'.
            oQuery.SQL = " SELECT COUNT(*) FROM " + psEntitySchemaName + " WHERE " + psDuplicateValueSQL;

            // Any count above zero means the value exists. If the row being checked is already
            // stored and matches its own condition, the count is at least 1 and the result is
            // false.
            return Convert.ToInt32(poPersistCtx.ExecuteScalar(oQuery, "0")) <= 0;
        }
    }
}
