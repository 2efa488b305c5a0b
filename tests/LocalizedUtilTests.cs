/*
 * Checks that LocalizedUtil.LocalizedComponent sets a value on an object by field name and
 * property name. LoginForm plays the page: its controls sit in private fields, and an empty field
 * name aims at the form itself. Unknown targets are expected to be skipped quietly, and an Items
 * string is expected to replace a collection's contents.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web.UI.WebControls;
using BranoRen;
using Xunit;

namespace BranoRen.Tests
{
    public class LocalizedUtilTests
    {
        /// <summary>A control whose collections take strings, or nothing.</summary>
        private class TagBox
        {
            private StringCollection _tags = new StringCollection();
            public StringCollection Tags { get { return _tags; } }
            public string[] Fixed { get { return new string[0]; } }
        }

        /// <summary>A page's form: controls in fields, a property of its own.</summary>
        private class LoginForm
        {
            private Label lblTitle = new Label();
            private DropDownList ddlLang = new DropDownList();
            private TagBox tagBox = new TagBox();
            /// <summary>
            /// A field that exists but holds null, used for the case where the target is skipped.
            /// </summary>
            protected Label missing = null;
            public int Width { get; set; }

            public Label Title { get { return lblTitle; } }
            public DropDownList Lang { get { return ddlLang; } }
            public TagBox Tags { get { return tagBox; } }
        }

        [Fact]
        public void LocalizedComponentSetsFieldAndFormProperties()
        {
            LoginForm form = new LoginForm();
            LocalizedUtil.LocalizedComponent(form, "lblTitle", "Text", "Sign in");
            // With an empty field name, the property is looked up on the form, and the string "42"
            // is converted to the int Width.
            LocalizedUtil.LocalizedComponent(form, "", "Width", "42");
            // An unknown field, a null field and an unknown property must each be ignored without
            // throwing.
            LocalizedUtil.LocalizedComponent(form, "noSuchField", "Text", "x");
            LocalizedUtil.LocalizedComponent(form, "missing", "Text", "x");
            LocalizedUtil.LocalizedComponent(form, "lblTitle", "NoSuchProperty", "x");
            Assert.Equal("Sign in", form.Title.Text);
            Assert.Equal(42, form.Width);
        }

        [Fact]
        public void LocalizedComponentFillsCollectionsFromItems()
        {
            LoginForm form = new LoginForm();
            form.Lang.Items.Add("old");
            form.Tags.Tags.Add("old");
            string items = "<Item Text=\"English\" Value=\"1\"/><Item Text=\"中文\" Value=\"2\"/>";
            // The Items text replaces the "old" entries: a ListItemCollection gets Text and Value
            // pairs, and a StringCollection gets only the Text values.
            LocalizedUtil.LocalizedComponent(form, "ddlLang", "Items", items);
            LocalizedUtil.LocalizedComponent(form, "tagBox", "Tags", items);
            Assert.Equal(2, form.Lang.Items.Count);
            Assert.Equal("中文", form.Lang.Items[1].Text);
            Assert.Equal("2", form.Lang.Items[1].Value);
            Assert.Equal(new[] { "English", "中文" }, new ArrayList(form.Tags.Tags).ToArray());
            // Fixed returns a string array, which cannot take items, so ArgumentException is
            // expected.
            Assert.Throws<ArgumentException>(() => LocalizedUtil.LocalizedComponent(form, "tagBox", "Fixed", items));
        }
    }
}
