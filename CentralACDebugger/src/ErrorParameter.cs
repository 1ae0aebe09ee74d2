/*
 * Holds error records for display. ErrorColIndexParameter is a plain holder that ties a device
 * name and a column index to an error name. ErrorParameter carries an error name, a sample time
 * and an index, and raises PropertyChanged whenever a setter runs, so subscribers see each change.
 * Both constructors assign through the properties rather than the fields.
 */
using System.ComponentModel;

namespace CentralACDebugger
{
    public class ErrorColIndexParameter
    {
        private string devname;

        public string DevName
        {
            get { return this.devname; }
            set { this.devname = value; }
        }
        private int colindex;

        public int ColIndex
        {
            get { return this.colindex; }
            set { this.colindex = value; }
        }
        private string errorname;

        public string ErrorName
        {
            get { return this.errorname; }
            set { this.errorname = value; }
        }
        public ErrorColIndexParameter(string devname, int colindex,string errorname)
        {
            this.DevName = devname;
            this.ColIndex = colindex;
            this.ErrorName = errorname;
        }
    }
    public class ErrorParameter: INotifyPropertyChanged
    {
        /// <summary>
        /// 属性改变时被激活
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 报警名称
        /// </summary>
        private string name;

        public string ErrorName
        {
            get { return name; }
            // The event fires on every assignment, even when the new value equals the old one; the
            // null check skips raising it when no handler is attached.
            set
            {
                name = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ErrorName"));
                }
            }
        }
        /// <summary>
        /// Sample time is kept as text, so this class shows it exactly as given and never parses or
        /// compares it as a date.
        /// </summary>
        private string sampletime;

        public string SampleTime
        {
            get { return this.sampletime; }
            set
            {
                sampletime = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SampleTime"));
                }
            }
        }
        /// <summary>
        /// 报警索引
        /// </summary>
        private int ity;

        public int IndexIty
        {
            get { return this.ity; }
            set
            {
                ity = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IndexIty"));
                }
            }
        }
        /// <summary>
        /// Assigning through the properties runs the notifying setters, but no handler can be
        /// attached yet during construction, so no event is raised here.
        /// </summary>
        public ErrorParameter(string name,string sampletime,int ity)
        {
            this.ErrorName = name;
            this.SampleTime = sampletime;
            this.IndexIty = ity;
        }

    }

    
}
