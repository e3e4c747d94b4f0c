/*
 * Builds an HTML table of placeholder image cells for one of ten layout types, choosing the layout
 * by the numeric type. Every cell holds the same template link: a full-width image loaded from
 * /zwimage/{orgcode}.png, with an iindex slot number and a csize size label. Each layout is a
 * fixed verbatim HTML block whose {n} holes are filled with those cells. Thin #C0C0C0 borders are
 * drawn only on inner edges between cells.
 */
using System;
using System.Linq;
using System.Text;

namespace SelveZa.util
{
    /// <summary>
    /// Every slot in a layout shows the same org image, so the slots differ only in their iindex
    /// and csize attributes.
    /// </summary>
    public class HTMLUtil
    {
        /// <summary>
        /// 占位图片表格
        /// </summary>
        /// <returns></returns>
        public static string GetTableTemp(string orgcode, int type)
        {
            
            // The opening table tag is always appended and the closing tags are always appended. A
            // type outside 1 to 10 therefore still yields a valid but empty table.
            StringBuilder sb=new StringBuilder();
            // orgcode is concatenated into the format template before string.Format runs, so an
            // orgcode containing '{' or '}' would make the later Format calls throw. {0} becomes
            // the slot index and {1} the csize label.
            string tpl = "<a href='javascript:void(0);'><img border=0 class='temp_img ' style='width:100%;height:auto;' iindex='{0}' csize='{1}' src=\"/zwimage/" + orgcode + ".png\"></a>";
            // Zero cellspacing and cellpadding let adjacent cells meet, so the 1px inner borders
            // set per cell read as single divider lines.
            sb.Append("<table width=\"100%\" boder=0 cellspacing=0 cellpadding=0 style='margin-right:0px;margin-left:0px;'><tbody>");
            if (type == 1) {
                // Type 1 is a single row with one cell: slot 0, labelled "400X200".
                sb.Append("<tr><td align='center' align='middle' >" + string.Format(tpl, 0, "400X200") + "</td></tr>");
            } else if (type == 2) {
                // Type 2: slot 0 (200X200) spans both rows in the left half with a right border,
                // and slots 1 and 2 (200X100 each) stack in the right half, split by slot 1's
                // bottom border.
                sb.Append(
                String.Format(@"
                <tr>
	                <td align='center' align='middle'  width='50%' style='border-right:#C0C0C0 solid 1px;' rowspan=2>{0}</td>
	                <td align='center' align='middle'  width='50%' style='border-bottom:#C0C0C0 solid 1px;'>{1}</td>
                </tr>
                <tr>
                	<td align='center' align='middle' >{2}</td>
                </tr>", string.Format(tpl, 0,"200X200"), string.Format(tpl, 1, "200X100"), string.Format(tpl, 2,"200X100")));
            } else if (type == 3) {
                // Type 3 mirrors type 2. Slot 0 sits top-left and slot 2 bottom-left (both
                // 200X100), while slot 1 (200X200) spans both rows on the right. The slot numbers
                // therefore read top-left, right, bottom-left rather than column by column.
                sb.Append(String.Format(@"
                <tr>
	                <td align='center' align='middle'  width='50%' style='border-bottom:#C0C0C0 solid 1px;border-right:#C0C0C0 solid 1px;'>{0}</td>
	                <td align='center' align='middle'  width='50%'  rowspan=2>{1}</td>
                </tr>
                <tr>
                   <td align='center' align='middle'  style='border-right:#C0C0C0 solid 1px;'>{2}</td>
                </tr>", string.Format(tpl, 0, "200X100"), string.Format(tpl, 1, "200X200"), string.Format(tpl, 2, "200X100")));
            } else if (type == 4) {
                // Type 4 is a 2x2 grid of 200X200 slots numbered 0 to 3, left to right and then
                // top to bottom. Right borders go on the left column and bottom borders on the top
                // row, so only the inner cross is drawn.
                sb.Append(String.Format(@"
             <tr>
	            <td align='center' align='middle'  width='50%' style='border-right:#C0C0C0 solid 1px;border-bottom:#C0C0C0 solid 1px;'>{0}</td>
	            <td align='center' align='middle'  width='50%' style='border-bottom:#C0C0C0 solid 1px;'>{1}</td>
            </tr>
            <tr>
               <td align='center' align='middle'  style='border-right:#C0C0C0 solid 1px;'>{2}</td>
               <td align='center' align='middle' >{3}</td>
            </tr>",new object[] { string.Format(tpl, 0, "200X200"), string.Format(tpl, 1, "200X200"), string.Format(tpl, 2, "200X200"), string.Format(tpl, 3, "200X200") }));
            } else if (type == 5)
            {  
                // Type 5 is two rows of three 200X200 cells at 33% width each, slots 0 to 5 in
                // reading order. The last cell of each row has no right border, and only the top
                // row carries bottom borders.
                sb.Append(String.Format(@"
             <tr>
	            <td align='center' align='middle'  width='33%' style='border-right:#C0C0C0 solid 1px;border-bottom:#C0C0C0 solid 1px;'>{0}</td>
	            <td align='center' align='middle'  width='33%' style='border-right:#C0C0C0 solid 1px;border-bottom:#C0C0C0 solid 1px;'>{1}</td>
	            <td align='center' align='middle'  width='33%' style='border-bottom:#C0C0C0 solid 1px;'>{2}</td>
            </tr>
            <tr>
               <td align='center' align='middle'  style='border-right:#C0C0C0 solid 1px;'>{3}</td>
               <td align='center' align='middle'  style='border-right:#C0C0C0 solid 1px;'>{4}</td>
               <td align='center' align='middle' >{5}</td>
            </tr>", new object[] { string.Format(tpl, 0, "200X200"), string.Format(tpl, 1, "200X200"), string.Format(tpl, 2, "200X200"), string.Format(tpl, 3, "200X200"), string.Format(tpl, 4, "200X200"), string.Format(tpl, 5, "200X200") }));
            }
            else if (type == 6)
            {                
                // Type 6 puts a nested one-row table spanning all three columns on top, holding
                // slots 0 and 1 (200X200) at 50% each, above a row of three 150X120 slots 2 to 4.
                // The nesting is what lets two halves sit over three thirds in one table. Type 7,
                // which follows, repeats this with colspan 4 and a lower row of four 100X100 slots
                // 2 to 5 at 25% each.
                sb.Append(String.Format(@"
             <tr>
               <td align='center' align='middle'  colspan='3'><table  cellspacing=0 cellpadding=0 border=0 width='100%'><tbody>
               <tr><td align='center' align='middle'   width='50%' style='border-right:#C0C0C0 solid 1px;'>{0}</td><td align='center' align='middle'  width='50%'>{1}</td></tr>
               </tbody></table></td>
            </tr>
            <tr>
	            <td align='center' align='middle'  width='33%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{2}</td>
	            <td align='center' align='middle'  width='33%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{3}</td>
	            <td align='center' align='middle'  width='33%' style='border-top:#C0C0C0 solid 1px;'>{4}</td>
            </tr>", new object[] { string.Format(tpl, 0, "200X200"), string.Format(tpl, 1, "200X200"), string.Format(tpl, 2, "150X120"), string.Format(tpl, 3, "150X120"), string.Format(tpl, 4, "150X120") }));
            }
            else if (type == 7) 
            {sb.Append(String.Format(@"
             <tr>
               <td align='center' align='middle'  colspan='4'><table cellspacing=0 cellpadding=0 border=0 width='100%'><tbody>
               <tr><td align='center' align='middle'   width='50%' style='border-right:#C0C0C0 solid 1px;'>{0}</td><td align='center' align='middle'  width='50%'>{1}</td></tr>
               </tbody></table></td>
            </tr>
            <tr>
                <td align='center' align='middle'  width='25%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{2}</td>
	            <td align='center' align='middle'  width='25%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{3}</td>
	            <td align='center' align='middle'  width='25%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{4}</td>
	            <td align='center' align='middle'  width='25%' style='border-top:#C0C0C0 solid 1px;'>{5}</td>
            </tr>", new object[] { string.Format(tpl, 0, "200X200"), string.Format(tpl, 1, "200X200"), string.Format(tpl, 2, "100X100"), string.Format(tpl, 3, "100X100"), string.Format(tpl, 4, "100X100"), string.Format(tpl, 5, "100X100") }));
            }
            else if (type == 8) {
                // Type 8 is type 6 with a second row of three 150X120 cells, giving eight slots: 0
                // and 1 on top, 2 to 4, then 5 to 7. The lower rows separate themselves with top
                // borders rather than bottom borders.
                sb.Append(String.Format(@"
             <tr>
               <td align='center' align='middle'  colspan='3'><table cellspacing=0 cellpadding=0 border=0 width='100%'><tbody>
               <tr><td align='center' align='middle'   width='50%'  style='border-right:#C0C0C0 solid 1px;'>{0}</td><td align='center' align='middle'  width='50%'>{1}</td></tr>
               </tbody></table></td>
            </tr>
            <tr>
	            <td align='center' align='middle'  width='33%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{2}</td>
	            <td align='center' align='middle'  width='33%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{3}</td>
	            <td align='center' align='middle'  width='33%' style='border-top:#C0C0C0 solid 1px;'>{4}</td>
            </tr>
            <tr>
	            <td align='center' align='middle'  width='33%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px'>{5}</td>
	            <td align='center' align='middle'  width='33%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px'>{6}</td>
	            <td align='center' align='middle'  width='33%' style='border-top:#C0C0C0 solid 1px;'>{7}</td>
            </tr>", new object[] { string.Format(tpl, 0, "200X200"), string.Format(tpl, 1, "200X200"), string.Format(tpl, 2, "150X120"), string.Format(tpl, 3, "150X120"), string.Format(tpl, 4, "150X120"), string.Format(tpl, 5, "150X120"), string.Format(tpl, 6, "150X120"), string.Format(tpl, 7, "150X120") }));
            }
            else if (type == 9)  {
                // Type 9 is four rows of two 200X200 cells, slots 0 to 7 in reading order. Every
                // row after the first gets a top border and each left cell a right border.
                sb.Append(String.Format(@"
                <tr>
                  <td align='center' align='middle'  width='50%'  style='border-right:#C0C0C0 solid 1px;'>{0}</td>
                  <td align='center' align='middle'  width='50%'>{1}</td>
                </tr>
                <tr>
                  <td align='center' align='middle'  width='50%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{2}</td>
                  <td align='center' align='middle'  width='50%' style='border-top:#C0C0C0 solid 1px;'>{3}</td>
                </tr>
                <tr>
                  <td align='center' align='middle'  width='50%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{4}</td>
                  <td align='center' align='middle'  width='50%' style='border-top:#C0C0C0 solid 1px;'>{5}</td>
                </tr>
                <tr>
                  <td align='center' align='middle'  width='50%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{6}</td>
                  <td align='center' align='middle'  width='50%' style='border-top:#C0C0C0 solid 1px;'>{7}</td>
                </tr>", new object[] { string.Format(tpl, 0, "200X200"), string.Format(tpl, 1, "200X200"), string.Format(tpl, 2, "200X200"), string.Format(tpl, 3, "200X200"), string.Format(tpl, 4, "200X200"), string.Format(tpl, 5, "200X200"), string.Format(tpl, 6, "200X200"), string.Format(tpl, 7, "200X200") }));
            }
            else if (type == 10)  {
                // Type 10 nests a type-2 arrangement in a top cell spanning three columns: slot 0
                // (200X200) spans two rows on the left, and slots 1 and 2 (200X100) stack on the
                // right. Below it is a row of three 150X120 slots 3 to 5.
                sb.Append(String.Format(@"
                <tr>
                <td align='center' align='middle'  colspan=3>
                 <table cellspacing=0 cellpadding=0 border=0 width='100%'><tbody>
	                <tr>
		                <td align='center' align='middle'  width='50%' rowspan=2 style='border-right:#C0C0C0 solid 1px;'>{0}</td>
		                <td align='center' align='middle'  width='50%' style='border-bottom:#C0C0C0 solid 1px;'>{1}</td>
	                </tr>
	                <tr>
		                <td align='center' align='middle' >{2}</td>
	                </tr>
	                </tbody></table>
                </td>
                </tr>
                <tr>
	                <td align='center' align='middle'  width='33%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{3}</td>
	                <td align='center' align='middle'  width='33%' style='border-right:#C0C0C0 solid 1px;border-top:#C0C0C0 solid 1px;'>{4}</td>
	                <td align='center' align='middle'  width='33%' style='border-top:#C0C0C0 solid 1px;'>{5}</td>
                </tr>", new object[] { string.Format(tpl, 0, "200X200"), string.Format(tpl, 1, "200X100"), string.Format(tpl, 2, "200X100"), string.Format(tpl, 3, "150X120"), string.Format(tpl, 4, "150X120"), string.Format(tpl, 5, "150X120") }));
            }
            sb.Append("</tbody></table>");            
            // Callers receive a fragment, not a full page, with the tbody and table closed.
            return sb.ToString();
        }
    }
}
