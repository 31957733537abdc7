/*
 * Holds one titled group of CommentInfo items plus an expanded-or-collapsed flag, each exposed as
 * a plain read-write property over a private field.
 */
using cyleLio.Common;
using System.Collections.Generic;

namespace cyleLio.View
{
    public class CommentGroup
    {
        private string _title;
        public string title
        {
            get { return _title; }
            set { _title = value; }
        }
        private bool _isExpand;

        public bool IsExpand
        {
            get { return _isExpand; }
            set { _isExpand = value; }
        }
        private List<CommentInfo> _items;

        public List<CommentInfo> Items
        {
            get { return _items; }
            set { _items = value; }
        }
        public CommentGroup()
        {
            // Items starts as an empty list, so it is non-null unless a caller assigns null
            // through the setter.
            _items = new List<CommentInfo>();
        }
    }
}
