/*
 * Collects the ordered elements of a printable report: text, unprepared text, column sections and
 * tables. Elements keep the order in which they are added. Each Add method returns the new element
 * so the caller can go on filling it, such as adding rows to a returned table.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TalteVan.Clients.Wpf.Tools.PrintableReports
{
    public class BasicReport
    {
        private readonly Collection<IBasicElement> _elements = new Collection<IBasicElement>();

        public BasicReport()
        {
            // Elements is a read-only view over _elements, so it shows later additions while only
            // the Add methods can change the list.
            Elements = new ReadOnlyCollection<IBasicElement>(_elements);
        }

        public ReadOnlyCollection<IBasicElement> Elements { get; }

        public T AddElement<T>(T element) where T : IBasicElement
        {
            _elements.Add(element);
            return element;
        }

        public BasicText AddText(string text, bool isBold = false, bool isItalic = false, bool isLargeFont = false)
        {
            return AddElement(new BasicText(text, isBold, isItalic, isLargeFont));
        }

        public BasicTextUnprepared AddUpreparedText(string text, bool isBold = false, bool isItalic = false, bool isLargeFont = false)
        {
            return AddElement(new BasicTextUnprepared(text, isBold, isItalic, isLargeFont));
        }

        public BasicSectionWithColumns AddColumnsSection()
        {
            return AddElement(new BasicSectionWithColumns());
        }

        public BasicSectionWithColumns AddColumnsSection(IEnumerable<BasicTable> tables)
        {
            // A null table list gives an empty section instead of reaching the enumerating
            // constructor.
            return AddElement(tables == null ? new BasicSectionWithColumns() : new BasicSectionWithColumns(tables));
        }

        public BasicTable AddTable(BasicTable table)
        {
            return AddElement(table);
        }
    }
}
