using System.Collections.ObjectModel;
using System.Text;
using System.Web.Script.Serialization;

// Data which is the the one actually shown to the user and possibly exported/imported

namespace DriverFrameworkTestTool
{
    /// <summary>
    /// Represents a title that describes a vendor's test in a hierarchical order.
    /// </summary>
    public class TitleData : BaseViewModel
    {
        private string _key;
        /// <summary>
        /// Null means the title has no number, and ToString then leaves out both the number and its
        /// leading space.
        /// </summary>
        private int? _sequenceNumber;
        private string _displayName;
        private string _appendix;

        /// <summary>
        /// Initializes an instance of Title.
        /// </summary>
        public TitleData()
        {
            // All four parts start null, so a new title's ToString returns an empty string until
            // some part is set.
            Key = null;
            SequenceNumber = null;
            DisplayName = null;
            Appendix = null;
        }

        /// <summary>
        /// Gets or sets a key of the title.
        /// </summary>
        /// <value>The key identifier.</value>
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                SetProperty(ref _key, value,nameof(Key));
            }
        }

        /// <summary>
        /// Gets or sets a sequence number of the title.
        /// </summary>
        /// <value>The sequence number.</value>
        public int? SequenceNumber 
        {
            get
            {
                return _sequenceNumber;
            }
            set
            {
                SetProperty(ref _sequenceNumber, value, nameof(SequenceNumber));
            }
        }

        /// <summary>
        /// Gets or sets a display name of the title.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                SetProperty(ref _displayName, value, nameof(DisplayName));
            }
        }

        /// <summary>
        /// Gets or sets an appendix of the title.
        /// </summary>
        /// <value>The appendix.</value>
        public string Appendix
        {
            get
            {
                return _appendix;
            }
            set
            {
                SetProperty(ref _appendix, value, nameof(Appendix));
            }
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents a current <see cref="TitleData"/>.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents a current <see cref="TitleData"/>.</returns>
        public override string ToString()
        {
            // Parts are appended in a fixed order: key, number, quoted display name, bracketed
            // appendix. For example, Key "Camera", SequenceNumber 2, DisplayName "Front" and
            // Appendix "PTZ" give Camera 2: "Front" [PTZ]. With only Key "Camera" set, the result
            // is just Camera.
            var sb = new StringBuilder();
            // A null Key appends nothing, so the result can then begin with the space before the
            // number or with the colon.
            sb.Append(Key);
            // If a number is available, it is appended to the name with a space character in between.
            if (SequenceNumber.HasValue)
            {
                sb.Append(" ");
                // The nullable is written as its decimal text. Zero is shown, as "0", because only
                // HasValue is tested.
                sb.Append(SequenceNumber);
            }
            // If a display name is available, it is appended to the name together with a colon and a space character and quotation symbols in between.
            if (DisplayName != null)
            {
                // Only null is skipped. An empty display name still produces a colon, a space and
                // two quotation marks.
                sb.Append(": \"");
                sb.Append(DisplayName);
                sb.Append("\"");
            }
            // If an appendix is available, it is appended to the name enclosed in square brackets separated with a space character. 
            if (Appendix != null)
            {
                // An empty appendix is not skipped and produces a space followed by empty
                // brackets.
                sb.Append(" [");
                sb.Append(Appendix);
                sb.Append("]");
            }
            return sb.ToString();  
        }
    }

    /// <summary>
    /// Represents an attribute which describes a vendor's test e.g. supported pan or tilt values and codec names.
    /// </summary>
    public class AttributeData : BaseViewModel
    {
        /// <summary>
        /// No constructor assigns these, so Key and Value are both null until set.
        /// </summary>
        private string _key;
        private string _value;

        /// <summary>
        /// Gets or sets a key of the attribute.
        /// </summary>
        /// <value>The key identifier.</value>
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                SetProperty(ref _key, value, nameof(Key));
            }
        }

        /// <summary>
        /// Gets or sets a value of the attribute.
        /// </summary>
        /// <value>The the value.</value>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                SetProperty(ref _value, value, nameof(Value));
            }
        }
    }

    /// <summary>
    /// Represents a result of one the of the vendor's test's logic.
    /// </summary>
    public class TestResult : BaseViewModel
    {
        private string _testType;
        private string _name;
        /// <summary>
        /// Until it is set, Result holds NotAvailable, the first member of TestResultState.
        /// </summary>
        private TestResultState _result;
        private string _info;

        /// <summary>
        /// Gets or sets type of the test.
        /// </summary>
        /// <value>The type of the test.</value>
        public string TestType
        {
            get
            {
                return _testType;
            }
            set
            {
                SetProperty(ref _testType, value, nameof(TestType));
            }
        }

        /// <summary>
        /// Gets or sets a name of the test result.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value, nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets a result of the test.
        /// </summary>
        /// <value>The result.</value>
        public TestResultState Result
        {
            get
            {
                return _result;
            }
            set
            {
                SetProperty(ref _result, value, nameof(Result));
            }
        }

        /// <summary>
        /// Gets or sets an information related to the test.
        /// </summary>
        /// <value>The informaiton.</value>
        public string Info
        {
            get
            {
                return _info;
            }
            set
            {
                SetProperty(ref _info, value, nameof(Info));
            }
        }
    }

    /// <summary>
    /// Represents a tree node which consist of title, attributes, test results and sub-nodes.
    /// </summary>
    public class TreeNode : BaseViewModel
    {
        private TitleData _title;
        private bool _expanded;
        private ObservableCollection<AttributeData> _attributes;
        private ObservableCollection<TestResult> _testResults;
        private ObservableCollection<TreeNode> _children;

        /// <summary>
        /// Initializes an instance of TreeNode.
        /// </summary>
        public TreeNode()
        {
            // Expanded is marked ScriptIgnore, so JavaScriptSerializer neither writes nor reads
            // it. Nodes created while importing therefore keep this default of true and show up
            // expanded.
            Expanded = true;
            // All three collections start empty, so items can be added straight away. The setters
            // can replace them, though, so other code cannot rely on the instances created here.
            Children = new ObservableCollection<TreeNode>();
            TestResults = new ObservableCollection<TestResult>();
            Attributes = new ObservableCollection<AttributeData>();
        }

        /// <summary>
        /// Gets or sets a title of the tree node.
        /// </summary>
        /// <value>The title.</value>
        public TitleData Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value, nameof(Title));
            }
        }
        
        /// <summary>
        /// Gets or sets a state indicating if the node is expanded or collapsed.
        /// </summary>
        /// <value>The state.</value>
        [ScriptIgnore]
        public bool Expanded
        {
            get
            {
                return _expanded;
            }
            set
            {
                SetProperty(ref _expanded, value, nameof(Expanded));
            }
        }

        /// <summary>
        /// Gets or sets a list of attributes related to the node.
        /// </summary>
        /// <value>The list of attributes.</value>
        public ObservableCollection<AttributeData> Attributes
        {
            get
            {
                return _attributes;
            }
            set
            {
                SetProperty(ref _attributes, value, nameof(Attributes));
            }
        }

        /// <summary>
        /// Gets or sets a list of test results related to the node.
        /// </summary>
        /// <value>The list of test results.</value>
        public ObservableCollection<TestResult> TestResults
        {
            get
            {
                return _testResults;
            }
            set
            {
                SetProperty(ref _testResults, value, nameof(TestResults));
            }
        }

        /// <summary>
        /// Gets or sets a list of child nodes related to the node.
        /// </summary>
        /// <value>The list of child nodes.</value>
        public ObservableCollection<TreeNode> Children
        {
            get
            {
                return _children;
            }
            set
            {
                SetProperty(ref _children, value, nameof(Children));
            }
        }
    }

    /// <summary>
    /// Represents a root of the tree view which has nodes.
    /// </summary>
    public class TreeRoots : BaseViewModel
    {
        private ObservableCollection<TreeNode> _roots;

        /// <summary>
        /// Initializes an instance of TreeRoots.
        /// </summary>
        public TreeRoots()
        {
            // Roots starts as an empty collection rather than null. A tree without nodes is
            // therefore an empty list unless the setter replaces it.
            Roots = new ObservableCollection<TreeNode>();
        }

        /// <summary>
        /// Gets or sets a list of root nodes of the tree view.
        /// </summary>
        /// <value>The list of root nodes.</value>
        public ObservableCollection<TreeNode> Roots
        {
            get
            {
                return _roots;
            }
            set
            {
                SetProperty(ref _roots, value, nameof(Roots));
            }
        }
    }
}
