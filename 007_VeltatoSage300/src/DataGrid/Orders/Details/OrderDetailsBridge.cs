/*
 * Builds the SQL fragments that add extra columns to a grid of order detail lines (OEORDD rows).
 * For each FieldSource, AddQueryFields writes the select-list entries and AddJoinStatement writes
 * the left joins that define the aliases those entries name. The two methods must agree on alias
 * names such as ICITEM, OEORDH, iOptField1 or COMMENT. Optional-field aliases are numbered by each
 * field's position in the list, so both methods need the same fields in the same order. Comment
 * and instruction joins come from BuildCommentQuery, and EscapeSqlLiteral quotes the
 * optional-field names that are placed inside string literals.
 */
using System.Collections.Generic;
using System.Text;
using Veltato.Sage300.UI.DataGrid;

namespace Veltato.Sage300.DataGrid.Orders.Details
{
    /// <summary>
    /// Passes the order-detail table and key names to the base bridge. Overrides the two methods
    /// that turn a list of grid fields from one source into SQL text.
    /// </summary>
    public class OrderDetailsBridge : AccpacDataGridBridge
    {
        /// <summary>
        /// Prefix for item optional-field join aliases. A number is appended for each field, giving
        /// iOptField1, iOptField2 and so on, in both AddQueryFields and AddJoinStatement.
        /// </summary>
        const string itemOptionalFieldTable = "iOptField";

        /// <summary>
        /// Every join built below refers to OEORDD by name and uses its ORDUNIQ, LINENUM,
        /// DETAILNUM, ITEM, LOCATION and DDTLNO columns. The statement these fragments are placed
        /// into must therefore expose OEORDD under that name.
        /// </summary>
        public OrderDetailsBridge() : base("OEORDD", "ORDUNIQ", "DETAILNUM", "", new string[] { "LINENUM" }) { }

        /// <summary>
        /// Returns the select-list entries for one source. Every entry is followed by a comma, the
        /// last one too, and an empty field list gives an empty string. A source with no case here,
        /// such as OptionalField, also returns an empty string, even though AddJoinStatement builds
        /// joins for it.
        /// </summary>
        protected override string AddQueryFields(List<AccpacDataGridField> fields, AccpacDataGridField.FieldSource source)
        {            
            var sb = new StringBuilder();
            switch (source)
            {
                // Columns are read from the ICITEM alias built by the matching join. That join
                // exposes each field under its MakeFieldNameSafe name, so the same call is needed
                // here for the names to line up.
                case AccpacDataGridField.FieldSource.DetailsItemHeader:
                    foreach (var field in fields)
                    {
                        sb.Append(" ICITEM.");
                        sb.Append(MakeFieldNameSafe(field.FieldName));
                        sb.Append(",");
                    }
                    break;
                case AccpacDataGridField.FieldSource.DetailsItemOptionalFields:
                    // The counter restarts at 1 on each call and must step in the same order as in
                    // AddJoinStatement. For fields COLOR then SIZE, this writes iOptField1.VALUE
                    // as COLOR,iOptField2.VALUE as SIZE, and the join gives the alias iOptField1
                    // to the ICITEMO rows whose OPTFIELD is COLOR.
                    var itemOptFieldCounter = 1;
                    foreach (var field in fields)
                    {
                        var fieldName = itemOptionalFieldTable + itemOptFieldCounter;
                        sb.Append(fieldName);
                        sb.Append(".VALUE as ");
                        sb.Append(field.FieldName);
                        sb.Append(",");
                        itemOptFieldCounter++;
                    }
                    break;
                case AccpacDataGridField.FieldSource.DetailsHeaderOptionalFields:
                    // Uses the same numbering scheme with hoptfield aliases, which the join ties
                    // to the order header's OEORDHO values. Again, the position in the list
                    // decides which alias carries which field.
                    var headerOptFieldCounter = 1;
                    foreach (var field in fields)
                    {
                        var fieldName = $"hoptfield{headerOptFieldCounter}";

                        sb.Append(fieldName);
                        sb.Append(".VALUE as ");
                        sb.Append(field.FieldName);
                        sb.Append(",");
                        headerOptFieldCounter++;
                    }
                    break;
                // Reads from the OEORDH alias, which the join narrows to ORDUNIQ plus the listed
                // fields.
                case AccpacDataGridField.FieldSource.DetailsHeader:
                    foreach (var field in fields)
                    {
                        sb.Append(" OEORDH.");
                        sb.Append(MakeFieldNameSafe(field.FieldName));
                        sb.Append(",");
                    }
                    break;
                // ARCUS columns come from the customer join, which finds the customer through the
                // line's order header.
                case AccpacDataGridField.FieldSource.DetailsCustomer:
                    foreach (var field in fields)
                    {
                        sb.Append(" ARCUS.");
                        sb.Append(MakeFieldNameSafe(field.FieldName));
                        sb.Append(",");
                    }
                    break;
                // Reads component columns from the OEORDDB alias, which is joined by order and
                // line number.
                case AccpacDataGridField.FieldSource.DetailsBOM:
                    foreach (var field in fields)
                    {
                        sb.Append(" OEORDDB.");
                        sb.Append(field.FieldName);
                        sb.Append(",");
                    }
                    break;
                // These names have no table prefix and resolve against the ICILOCBOM join. An
                // unqualified name that also exists in another joined alias would be ambiguous in
                // SQL.
                case AccpacDataGridField.FieldSource.DetailsBOMLocationDetails:
                    foreach (var field in fields)
                    {
                        sb.Append(field.FieldName);
                        sb.Append(",");
                    }
                    break;
                // Reads bill-of-material header columns from the ICBOMH alias.
                case AccpacDataGridField.FieldSource.DetailsBOMHeader:
                    foreach (var field in fields)
                    {
                        sb.Append(" ICBOMH.");
                        sb.Append(MakeFieldNameSafe(field.FieldName));
                        sb.Append(",");
                    }
                    break;
                // Reads kit component columns from the OEORDDD alias, the kit counterpart of the
                // OEORDDB case.
                case AccpacDataGridField.FieldSource.DetailsKit:
                    foreach (var field in fields)
                    {
                        sb.Append(" OEORDDD.");
                        sb.Append(field.FieldName);
                        sb.Append(",");
                    }
                    break;
                // As in the BOM location case, the names are unqualified and resolve against the
                // ICILOCKIT join.
                case AccpacDataGridField.FieldSource.DetailsKitLocationDetails:
                    foreach (var field in fields)
                    {
                        sb.Append(field.FieldName);
                        sb.Append(",");
                    }
                    break;
                // Reads kit header columns from the ICKITH alias.
                case AccpacDataGridField.FieldSource.DetailsKitHeader:
                    foreach (var field in fields)
                    {
                        sb.Append(" ICKITH.");
                        sb.Append(MakeFieldNameSafe(field.FieldName));
                        sb.Append(",");
                    }
                    break;
                case AccpacDataGridField.FieldSource.Comments:
                    foreach (var field in fields)
                    {
                        // The comment text column has no table prefix because it comes from the
                        // join alias named COMMENT. Any other field is read through that alias too.
                        if (field.FieldName.ToUpper().Equals("COMMENT"))
                        {
                            sb.Append(" COMMENT");
                        }
                        else
                        {
                            sb.Append(" COMMENT.");
                            sb.Append(field.FieldName);
                        }
                        sb.Append(",");
                    }
                    break;
                // Mirrors the Comments case for instructions. The INSTRUCTION column itself is
                // written bare, and BuildCommentQuery gives the join alias the same name, using
                // comment type 2.
                case AccpacDataGridField.FieldSource.DetailsInstructions:
                    foreach (var field in fields)
                    {
                        if (field.FieldName.ToUpper().Equals("INSTRUCTION"))
                        {
                            sb.Append(" INSTRUCTION");
                        }
                        else
                        {
                            sb.Append(" INSTRUCTION.");
                            sb.Append(field.FieldName);
                        }
                        sb.Append(",");
                    }
                    break;
                // The ICILOC prefix matches the alias of the join that looks up the line's own
                // item at the line's location.
                case AccpacDataGridField.FieldSource.LocationDetails:
                    foreach (var field in fields)
                    {
                        sb.Append(" ICILOC.");
                        sb.Append(field.FieldName);
                        sb.Append(",");
                    }
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the left joins that feed the columns from AddQueryFields. Every join is a left
        /// join, so an order line with no match still shows, with nulls in those columns. Some
        /// joins refer to aliases made by others (OEORDDB, OEORDDD), so those must come
        /// earlier in the final statement.
        /// </summary>
        protected override string AddJoinStatement(List<AccpacDataGridField> fields, AccpacDataGridField.FieldSource source)
        {
            var sb = new StringBuilder();
            switch (source)
            {
                // Each subquery selects only its join key plus the requested fields, so the alias
                // exposes the columns AddQueryFields asks for.
                case AccpacDataGridField.FieldSource.DetailsItemHeader:
                    sb.Append(" left join (select FMTITEMNO");
                    foreach (var field in fields)
                    {
                        // The separating comma goes before each entry, after the fixed key column,
                        // so there is no trailing comma to trim here.
                        sb.Append(", ");

                        // A plain field is listed by its safe name. A calculated field becomes
                        // expression AS name: CalculatedField X with FieldName Y gives X AS Y,
                        // with both passed through MakeFieldNameSafe first.
                        if (string.IsNullOrEmpty(field.CalculatedField))
                        {
                            var fieldName = MakeFieldNameSafe(field.FieldName);
                            sb.Append(" ");
                            sb.Append(fieldName);
                        }
                        else
                        {
                            var fieldName = MakeFieldNameSafe(field.FieldName);
                            var calculatedFieldName = MakeFieldNameSafe(field.CalculatedField);

                            sb.Append(calculatedFieldName);
                            sb.Append(" AS ");
                            sb.Append(fieldName);
                        }
                    }
                    // Matching on FMTITEMNO means the line's ITEM value must equal the item's
                    // formatted number for any item columns to be filled.
                    sb.Append(" from ICITEM) as ICITEM on ICITEM.FMTITEMNO=OEORDD.ITEM");
                    break;
                case AccpacDataGridField.FieldSource.DetailsItemOptionalFields:
                    var itemOptfieldCount = 1;
                    // ICITEMO is keyed by ITEMNO, so this first join turns the line's formatted
                    // item number into ITEMNO once. Every per-field join below then hangs off
                    // ICITEMOPT.
                    sb.Append(" left join (select ITEMNO, FMTITEMNO from ICITEM) as ICITEMOPT on ICITEMOPT.FMTITEMNO=OEORDD.ITEM");
                    foreach (var field in fields)
                    {
                        var encodedFileName = itemOptionalFieldTable + itemOptfieldCount;

                        // Each field gets its own join, filtered to that optional field. An item
                        // with no value for that field yields null in the column instead of
                        // dropping the line. The name sits inside a quoted literal, so it goes
                        // through EscapeSqlLiteral.
                        sb.Append(" left join (SELECT ITEMNO, VALUE FROM ICITEMO where ICITEMO.OPTFIELD='");
                        sb.Append(EscapeSqlLiteral(field.FieldName));
                        sb.Append("') as ");
                        sb.Append(encodedFileName);
                        sb.Append(" on ");
                        sb.Append(encodedFileName);
                        sb.Append(".ITEMNO=ICITEMOPT.ITEMNO");

                        itemOptfieldCount++;
                    }
                    break;
                case AccpacDataGridField.FieldSource.DetailsHeaderOptionalFields:
                    var headerOptfieldCount = 1;
                    foreach (var field in fields)
                    {
                        // Header optional fields belong to the order, so these joins match on
                        // ORDUNIQ alone, and every line of one order shows the same values.
                        var encodedFileName = $"hoptfield{headerOptfieldCount}";

                        sb.Append(" ");
                        sb.Append("left join (SELECT ORDUNIQ, VALUE FROM OEORDHO where OEORDHO.OPTFIELD='");
                        sb.Append(EscapeSqlLiteral(field.FieldName));
                        sb.Append("') as ");
                        sb.Append(encodedFileName);
                        sb.Append(" on ");
                        sb.Append(encodedFileName);
                        sb.Append(".ORDUNIQ=OEORDD.ORDUNIQ");

                        headerOptfieldCount++;
                    }
                    break;
                case AccpacDataGridField.FieldSource.DetailsHeader:
                    sb.Append(" left join (select ORDUNIQ ");
                    foreach (var field in fields)
                    {
                        sb.Append(", ");

                        if (string.IsNullOrEmpty(field.CalculatedField))
                        {
                            var fieldName = MakeFieldNameSafe(field.FieldName);
                            sb.Append(" ");
                            sb.Append(fieldName);
                        }
                        else
                        {
                            var fieldName = MakeFieldNameSafe(field.FieldName);
                            var calculatedFieldName = MakeFieldNameSafe(field.CalculatedField);

                            sb.Append(calculatedFieldName);
                            sb.Append(" AS ");
                            sb.Append(fieldName);
                        }
                    }
                    // The alias OEORDH is the prefix AddQueryFields gives these columns.
                    sb.Append(" from OEORDH) as OEORDH on OEORDH.ORDUNIQ=OEORDD.ORDUNIQ ");
                    break;
                case AccpacDataGridField.FieldSource.DetailsCustomer:
                    sb.Append(" left join (select IDCUST ");
                    foreach (var field in fields)
                    {
                        sb.Append(", ");

                        if (string.IsNullOrEmpty(field.CalculatedField))
                        {
                            var fieldName = MakeFieldNameSafe(field.FieldName);
                            sb.Append(" ");
                            sb.Append(fieldName);
                        }
                        else
                        {
                            var fieldName = MakeFieldNameSafe(field.FieldName);
                            var calculatedFieldName = MakeFieldNameSafe(field.CalculatedField);

                            sb.Append(calculatedFieldName);
                            sb.Append(" AS ");
                            sb.Append(fieldName);
                        }
                    }
                    // The line's customer is the CUSTOMER of its order header.
                    sb.Append(" from ARCUS) as ARCUS on ARCUS.IDCUST=(select CUSTOMER from OEORDH where OEORDH.ORDUNIQ=OEORDD.ORDUNIQ) ");
                    break;
                case AccpacDataGridField.FieldSource.DetailsBOM:
                    // OEORDDB is matched on both order and line number. When one line has several
                    // component rows, the left join repeats that line once per component.
                    sb.Append(" left join (select ORDUNIQ, LINENUM ");
                    foreach (var field in fields)
                    {
                        sb.Append(",");

                        if (string.IsNullOrEmpty(field.CalculatedField))
                        {
                            var fieldName = MakeFieldNameSafe(field.FieldName);
                            sb.Append(" ");
                            sb.Append(fieldName);
                        }
                        else
                        {
                            var fieldName = MakeFieldNameSafe(field.FieldName);
                            var calculatedFieldName = MakeFieldNameSafe(field.CalculatedField);

                            sb.Append(calculatedFieldName);
                            sb.Append(" AS ");
                            sb.Append(fieldName);
                        }
                    }

                    sb.Append(" from OEORDDB) as OEORDDB on OEORDDB.ORDUNIQ=OEORDD.ORDUNIQ and OEORDDB.LINENUM=OEORDD.LINENUM");
                    break;
                case AccpacDataGridField.FieldSource.DetailsBOMLocationDetails:
                    // Maps the component's formatted number to ITEMNO, which is the key ICILOC
                    // uses.
                    sb.Append(" left join (select ITEMNO, FMTITEMNO from ICITEM) as ICITEMBOM on ICITEMBOM.FMTITEMNO=OEORDDB.COMPONENT");
                    sb.Append(" left join (select ITEMNO, LOCATION ");
                    foreach (var field in fields)
                    {
                        sb.Append(", ");

                        if (!string.IsNullOrEmpty(field.CalculatedField))
                        {
                            sb.Append(field.CalculatedField);                            
                            sb.Append(" as ");
                            sb.Append(field.FieldName);
                        }
                        else
                        {
                            sb.Append(field.FieldName);
                        }
                    }
                    // Stock rows are taken at the order line's LOCATION, not at any location
                    // stored on the component row.
                    sb.Append(" from ICILOC) as ICILOCBOM on ICILOCBOM.ITEMNO=ICITEMBOM.ITEMNO and ICILOCBOM.LOCATION=OEORDD.LOCATION");
                    break;
                case AccpacDataGridField.FieldSource.DetailsBOMHeader:
                    // The bill-of-material header is found by the line's item and by comparing
                    // OEORDD.DDTLNO with BOMNO.
                    sb.Append(" left join (select ITEMNO, FMTITEMNO from ICITEM) as ICITEMBOMH on ICITEMBOMH.FMTITEMNO=OEORDD.ITEM");
                    sb.Append(" left join (select ITEMNO, BOMNO ");
                    foreach (var field in fields)
                    {
                        sb.Append(", ");

                        if (!string.IsNullOrEmpty(field.CalculatedField))
                        {
                            sb.Append(MakeFieldNameSafe(field.CalculatedField));
                            sb.Append(" as ");
                            sb.Append(field.FieldName);
                        }
                        else
                        {
                            sb.Append(field.FieldName);
                        }
                    }
                    sb.Append(" from ICBOMH) as ICBOMH on ICBOMH.ITEMNO=ICITEMBOMH.ITEMNO and ICBOMH.BOMNO=OEORDD.DDTLNO");
                    break;
                case AccpacDataGridField.FieldSource.DetailsKit:
                    // Kit components are matched the same way as BOM components, on ORDUNIQ and
                    // LINENUM, so a line with several kit rows repeats once per row.
                    sb.Append(" left join (select ORDUNIQ, LINENUM ");
                    foreach (var field in fields)
                    {
                        sb.Append(",");

                        if (string.IsNullOrEmpty(field.CalculatedField))
                        {
                            var fieldName = MakeFieldNameSafe(field.FieldName);
                            sb.Append(" ");
                            sb.Append(fieldName);
                        }
                        else
                        {
                            var fieldName = MakeFieldNameSafe(field.FieldName);
                            var calculatedFieldName = MakeFieldNameSafe(field.CalculatedField);

                            sb.Append(calculatedFieldName);
                            sb.Append(" AS ");
                            sb.Append(fieldName);
                        }
                    }

                    sb.Append(" from OEORDDD) as OEORDDD on OEORDDD.ORDUNIQ=OEORDD.ORDUNIQ and OEORDDD.LINENUM=OEORDD.LINENUM");
                    break;
                case AccpacDataGridField.FieldSource.DetailsKitLocationDetails:
                    // Follows the BOM location case, but goes through OEORDDD.COMPONENT and the
                    // alias ICITEMKIT.
                    sb.Append(" left join (select ITEMNO, FMTITEMNO from ICITEM) as ICITEMKIT on ICITEMKIT.FMTITEMNO=OEORDDD.COMPONENT");
                    sb.Append(" ");
                    sb.Append(" left join (select ITEMNO, LOCATION ");
                    foreach (var field in fields)
                    {
                        sb.Append(", ");

                        if (!string.IsNullOrEmpty(field.CalculatedField))
                        {
                            sb.Append(field.CalculatedField);                            
                            sb.Append(" as ");
                            sb.Append(field.FieldName);
                        }
                        else
                        {
                            sb.Append(field.FieldName);
                        }
                    }
                    sb.Append(" from ICILOC) as ICILOCKIT on ICILOCKIT.ITEMNO=ICITEMKIT.ITEMNO and ICILOCKIT.LOCATION=OEORDD.LOCATION");
                    break;
                case AccpacDataGridField.FieldSource.DetailsKitHeader:
                    // Kit header lookup uses the line's item, and compares OEORDD.DDTLNO with
                    // KITNO, the same column the BOM header join compares with BOMNO.
                    sb.Append(" left join (select ITEMNO, FMTITEMNO from ICITEM) as ICITEMKITH on ICITEMKITH.FMTITEMNO=OEORDD.ITEM");
                    sb.Append(" left join (select ITEMNO, KITNO ");
                    foreach (var field in fields)
                    {
                        sb.Append(", ");

                        if (!string.IsNullOrEmpty(field.CalculatedField))
                        {
                            sb.Append(MakeFieldNameSafe(field.CalculatedField));
                            sb.Append(" as ");
                            sb.Append(field.FieldName);
                        }
                        else
                        {
                            sb.Append(field.FieldName);
                        }
                    }
                    sb.Append(" from ICKITH) as ICKITH on ICKITH.ITEMNO=ICITEMKITH.ITEMNO and ICKITH.KITNO=OEORDD.DDTLNO");
                    break;
                case AccpacDataGridField.FieldSource.OptionalField:
                    // Line-level optional fields come from OEORDDO, aliased optfield1, optfield2
                    // and so on in list order. They are matched on both ORDUNIQ and LINENUM, so
                    // each line gets its own value.
                    var optfieldCount = 1;
                    foreach (var field in fields)
                    {
                        var encodedFileName = "optfield" + optfieldCount;

                        sb.Append(" ");
                        sb.Append("left join (SELECT ORDUNIQ, LINENUM, VALUE FROM OEORDDO where OEORDDO.OPTFIELD='");
                        sb.Append(EscapeSqlLiteral(field.FieldName));
                        sb.Append("') as ");
                        sb.Append(encodedFileName);
                        sb.Append(" on ");
                        sb.Append(encodedFileName);
                        sb.Append(".ORDUNIQ=OEORDD.ORDUNIQ");
                        sb.Append(" AND ");
                        sb.Append(encodedFileName);
                        sb.Append(".LINENUM=OEORDD.LINENUM");

                        optfieldCount++;
                    }
                    break;
                case AccpacDataGridField.FieldSource.Comments:
                    // Comment type 1 is joined under the alias COMMENT, which is the name
                    // AddQueryFields reads for this source.
                    sb.Append(BuildCommentQuery(fields, 1, "COMMENT"));
                    break;
                case AccpacDataGridField.FieldSource.DetailsInstructions:
                    // Same builder, with type 2 and the alias INSTRUCTION.
                    sb.Append(BuildCommentQuery(fields, 2, "INSTRUCTION"));
                    break;
                case AccpacDataGridField.FieldSource.LocationDetails:
                    // Resolves the line's formatted item to ITEMNO before joining ICILOC on item
                    // and the line's location.
                    sb.Append(" left join (select ITEMNO, FMTITEMNO from ICITEM) as ICITEMLOC on ICITEMLOC.FMTITEMNO=OEORDD.ITEM");
                    sb.Append(" ");
                    sb.Append(" left join (select ITEMNO, LOCATION ");
                    foreach (var field in fields)
                    {
                        sb.Append(",");
                        sb.Append(field.FieldName);
                    }
                    sb.Append(" from ICILOC) as ICILOC on ICILOC.ITEMNO=ICITEMLOC.ITEMNO and ICILOC.LOCATION=OEORDD.LOCATION ");
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: A'B becomes
        /// A''B. A null value returns null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Builds one left join that brings in at most one OECOINO row of the given COINTYPE per
        /// order line, under an alias equal to commentFieldName. For fields [COMMENT] and type 1
        /// the result is left join (SELECT ORDUNIQ, DETAILNUM,COMMENT FROM (select ROW_NUMBER() ...
        /// DETAILNUM, COIN AS COMMENT from OECOINO) AS OECOINO where RowNumber=1 AND COINTYPE= 1)
        /// AS COMMENT on COMMENT.ORDUNIQ=OEORDD.ORDUNIQ AND COMMENT.DETAILNUM=OEORDD.DETAILNUM.
        /// </summary>
        private string BuildCommentQuery(List<AccpacDataGridField> fields, int commentType, string commentFieldName)
        {
            var sb = new StringBuilder();
            sb.Append(" ");
            sb.Append("left join (SELECT ORDUNIQ, DETAILNUM,");
            foreach (var field in fields)
            {

                if (string.IsNullOrEmpty(field.CalculatedField))
                {
                    // The comparison ignores case. The select then writes commentFieldName as the
                    // caller passed it, so it matches the column name produced by the inner
                    // select.
                    if (field.FieldName.ToUpper().Equals(commentFieldName.ToUpper()))
                    {
                        sb.Append(commentFieldName);
                    }
                    else
                    {
                        sb.Append(field.FieldName);
                    }
                }
                else
                {
                    sb.Append(field.CalculatedField);
                    sb.Append(" AS ");
                    sb.Append(field.FieldName);
                }
                sb.Append(",");
            }
            // Drops the last character, which is the comma after the final field. With an empty
            // field list it drops the comma after DETAILNUM instead.
            sb.Remove(sb.Length - 1, 1);
            sb.Append(" FROM ");
            sb.Append("(");
            // Numbers the rows of each order, comment type and detail line by UNIQUIFIER. The
            // RowNumber=1 filter below then keeps only the row with the lowest UNIQUIFIER, so a
            // line with several comment rows appears once in the grid.
            sb.Append("select ROW_NUMBER() OVER(PARTITION BY ORDUNIQ, COINTYPE, DETAILNUM ORDER BY UNIQUIFIER ASC) as RowNumber, COINTYPE,ORDUNIQ, DETAILNUM, ");
            foreach (var field in fields)
            {
                if (string.IsNullOrEmpty(field.CalculatedField))
                {
                    if (field.FieldName.ToUpper().Equals(commentFieldName.ToUpper()))
                    {
                        // The stored text column COIN is renamed to the comment field name here.
                        // That is the name the outer select and AddQueryFields read.
                        sb.Append("COIN AS ");
                        sb.Append(commentFieldName);
                    }
                    else
                    {
                        sb.Append(field.FieldName);
                    }
                }
                else
                {
                    sb.Append(field.CalculatedField);
                    sb.Append(" AS ");
                    sb.Append(field.FieldName);
                }
                sb.Append(",");
            }
            // Same trim as above. With an empty field list it drops the trailing space after
            // DETAILNUM instead.
            sb.Remove(sb.Length - 1, 1);
            // The type filter sits outside the ROW_NUMBER subquery. Because COINTYPE is one of the
            // partition columns, RowNumber=1 still picks the first row within the requested type.
            sb.Append(" from OECOINO) AS OECOINO where RowNumber=1 AND COINTYPE= " + commentType + ") AS ");
            sb.Append(commentFieldName);
            sb.Append(" on ");
            sb.Append(commentFieldName);
            // This join matches on DETAILNUM rather than LINENUM, unlike the other line-level
            // joins in this class.
            sb.Append(".ORDUNIQ=OEORDD.ORDUNIQ");
            sb.Append(" AND ");
            sb.Append(commentFieldName);
            sb.Append(".DETAILNUM=OEORDD.DETAILNUM");
            return sb.ToString();
        }
    }
}
