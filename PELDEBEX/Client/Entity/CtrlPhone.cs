/*
 * Each instance is one editable phone-number row: a type combo, a number text box, a validity
 * checkmark, edit and delete buttons, and a default-number toggle. The Data setter loads a
 * PhoneNumber into these editors, and the Data getter rebuilds the PhoneNumber from whatever is on
 * screen. Rows that share a List can see each other. AutoType uses that list to pick a label no
 * sibling uses yet, and the Validating handler uses it to reject a number that a sibling already
 * holds. Delete and default clicks go to the owner through the DeleteClicked and SetAsDefaultClick
 * events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PELDEBEX.Client.Entity.Properties;

namespace PELDEBEX.Client.Entity
{
    public partial class CtrlPhone : UIElement<PELDEBEX.ServerCluster.Property.PhoneNumber>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public CtrlPhone()
        {
            // InitEvents must run after InitControls, because it subscribes to m_ctrlDefault,
            // which InitControls creates.
            InitializeComponent();
            InitControls();
            InitEvents();
        }

        /// <summary>
        /// Raised with this row as sender and null args, so the owner knows which row to remove.
        /// </summary>
        public event EventHandler DeleteClicked;

        /// <summary>
        /// Raised after the default indicator has been toggled, with this row as sender.
        /// </summary>
        public event EventHandler SetAsDefaultClick;

        /// <summary>
        /// The default toggle is created in code, not in the designer, and placed in column 5 of
        /// the layout table.
        /// </summary>
        private CtrlDefault m_ctrlDefault;

        /// <summary>
        /// Holds the value last passed to the Data setter; the getter writes the on-screen values
        /// into it and returns it.
        /// </summary>
        private PELDEBEX.ServerCluster.Property.PhoneNumber m_data;

        /// <summary>
        /// 自动类型
        /// </summary>
        /// <returns></returns>
        public string AutoType()
        {
            // With fewer than two rows there is nothing to avoid, so the item at index 1 ("Work:")
            // is returned without changing the combo.
            if (List.Count < 2)
                return (string) m_cboType.Properties.Items[1];
            //存储不能设为缺省值的值
            List<string> except_string = new List<string>();
            // Collects the non-empty labels of every other row once each. Reading Data rebuilds
            // that row's value from its editors.
            foreach (CtrlPhone ctrl_phone in List)
            {
                if (ctrl_phone == this)
                    continue;

                PELDEBEX.ServerCluster.Property.PhoneNumber data = ctrl_phone.Data;
                if (!(string.IsNullOrEmpty(data.Label) || except_string.Contains(data.Label)))
                    except_string.Add(data.Label);
            }
            // Takes the first combo item no sibling uses. For example, if the others hold "Home:"
            // and "Work:", it picks "Mobile:". If every item is taken, the current selection stays
            // and is returned.
            foreach (string label in m_cboType.Properties.Items)
            {
                //如果不包含,则是给定的缺省类型(在合适的时候被中断)
                if (!except_string.Contains(label))
                {
                    m_cboType.EditValue = label;
                    break;
                }
            }
            return (string) m_cboType.EditValue;
        }

        /// <summary>
        /// Shared list of sibling rows, this row included. It must be set before AutoType or
        /// validation runs.
        /// </summary>
        private System.Collections.Generic.List<CtrlPhone> m_list;
        /// <summary>
        /// 电话号码控件的列表,自动类型使用到
        /// </summary>
        public System.Collections.Generic.List<CtrlPhone> List
        {
            get { return m_list ; }
            set { m_list  = value; }
        }

        /// <summary>
        /// 初始化子控件
        /// </summary>
        private void InitControls()
        {
            SuspendLayout();

            // Item order matters: index 1 is the fallback label used by AutoType and by the Data
            // setter.
            m_cboType.Properties.Items.Add("Home:");
            m_cboType.Properties.Items.Add("Work:");
            m_cboType.Properties.Items.Add("Mobile:");
            m_cboType.Properties.Items.Add("Main:");
            m_cboType.Properties.Items.Add("Home Fax:");
            m_cboType.Properties.Items.Add("Work Fax:");
            m_cboType.Properties.Items.Add("Other Fax:");
            m_cboType.Properties.Items.Add("Pager:");
            m_cboType.Properties.Items.Add("Other:");
            // Overrides the designer's "Home:" so a new row starts as "Work:".
            m_cboType.SelectedIndex = 1;

            // The checkmark is hidden until a number has been parsed and found valid.
            m_picValidated.Visible = false;

            m_ctrlDefault = new CtrlDefault();
            m_tableLayoutPanel.Controls.Add(m_ctrlDefault, 5, 0);

            ResumeLayout();
        }

        private void InitEvents()
        {
            m_txtContent.EditValueChanged += new EventHandler(m_txtContent_EditValueChanged);
            m_txtContent.Leave += new EventHandler(m_txtContent_Leave);
            m_txtContent.KeyDown += new KeyEventHandler(m_txtContent_KeyDown);
            m_cmdEdit.Click += new System.EventHandler(this.m_cmdEdit_Click);
            m_cmdDelete.Click += new System.EventHandler(this.m_cmdDelete_Click);

            m_ctrlDefault.SetAsDefaultClick += new System.EventHandler(this.m_ctrlDefault_SetAsDefaultClick);
			//添加对每个控件的验证事件
            m_txtContent.Validating += new System.ComponentModel.CancelEventHandler(this.m_txtContent_Validating);
        }

        /// <summary>
        /// Flips only the indicator. The bold fonts change only when Data is set.
        /// </summary>
        private void m_ctrlDefault_SetAsDefaultClick(object sender, EventArgs e)
        {
            //使IsDefault和现在的状态相反
            m_ctrlDefault.IsDefault = !m_ctrlDefault.IsDefault;

            //委托
            if (SetAsDefaultClick != null)
                SetAsDefaultClick(this, null);
        }

        /// <summary>
        /// 文本框验证，判断是否重复
        /// </summary>
        //如果有重复，会添加错误提示信息，不能进行操作。
        private void m_txtContent_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // An empty box never counts as a duplicate and leaves any shown error in place.
            if (string.IsNullOrEmpty(m_txtContent.Text))
                return;

            foreach (CtrlPhone ctrl_phone in List)
            {
                if (ctrl_phone == this)
                    continue;

                // Compares this box's raw text with the string form of each other row's Data.
                if (ctrl_phone.Data.ToString() == m_txtContent.Text)
                {
                    // Cancelling the Validating event keeps focus in the text box until the
                    // duplicate is changed.
                    e.Cancel = true;

                    m_dxErrorProvider.SetError(m_txtContent, "This phone number already exists!", DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                    m_picValidated.Visible = false;

                    return;
                }
            }

            // Clears every error on the provider, which here is only the text box error.
            m_dxErrorProvider.ClearErrors();
        }

        /// <summary>
        /// 编辑按钮
        /// </summary>
        private void m_cmdEdit_Click(object sender, System.EventArgs e)
        {
            // Splits the current text so the dialog opens with its parts filled in; only the four
            // parts are passed on.
            PELDEBEX.Library.CommonLibrary.Format.ParsePhoneNumber(m_txtContent.Text, out string country_code, out string area_code, out string number, out string ext, out bool validated);

            using (Library.FormLibrary.frmPhoneNumber frm = new Library.FormLibrary.frmPhoneNumber())
            {
                frm.CountryCode = country_code;
                frm.AreaCode = area_code;
                frm.LocalNumber = number;
                frm.Extension = ext;

                // The text is rewritten only on OK. Cancel leaves it untouched.
                if (frm.ShowDialog(this) == DialogResult.OK)
                    m_txtContent.Text = PELDEBEX.Library.CommonLibrary.Format.FormatPhoneNumber(frm.CountryCode, frm.AreaCode, frm.LocalNumber, frm.Extension);
            }
        }

        /// <summary>
        /// 删除按钮
        /// </summary>
        private void m_cmdDelete_Click(object sender, System.EventArgs e)
        {
            //委托
            if (DeleteClicked != null)
                DeleteClicked(this, null);
        }

        /// <summary>
        /// 将换行替换为逗号
        /// </summary>
        private void m_txtContent_EditValueChanged(object sender, EventArgs e)
        {
            // Pasted multi-line text becomes one line, e.g. "555-1234\r\n555-5678" becomes
            // "555-1234, 555-5678".
            if (!string.IsNullOrEmpty((string) m_txtContent.EditValue))
                m_txtContent.EditValue = ((string) m_txtContent.EditValue).Replace("\r\n", ", ");
        }

        /// <summary>
        /// 按enter键时格式化号码
        /// </summary>
        private void m_txtContent_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same normalisation as leaving the box, with null event args.
            if (e.KeyCode == Keys.Return)
                m_txtContent_Leave(this, null);
        }

        private void m_txtContent_Leave(object sender, System.EventArgs e)
        {
            // Replaces the typed text with the normalised string returned by the parser and shows
            // the checkmark only when the parser reports the number as valid.
            if (string.IsNullOrEmpty(m_txtContent.Text))
                return;
            //提取国家、地区、号码和分机号
            m_txtContent.Text = PELDEBEX.Library.CommonLibrary.Format.ParsePhoneNumber(m_txtContent.Text, out string country_code, out string area_code, out string number, out string ext, out bool validated);
            m_picValidated.Visible = validated;
        }

        public override PELDEBEX.ServerCluster.Property.PhoneNumber Data
        {
            // Every read re-parses the text box, so Data always reflects unsaved edits. Null or
            // empty parts become "" and the rest are trimmed.
            get
            {
                //从右侧文本框中提取号码
                PELDEBEX.Library.CommonLibrary.Format.ParsePhoneNumber(m_txtContent.Text, out string country_code, out string area_code, out string number, out string ext, out bool validated);
                //获取值
                m_data.Label = string.IsNullOrEmpty((string)m_cboType.EditValue) ? "" : ((string)m_cboType.EditValue).Trim();
                m_data.CountryCode = string.IsNullOrEmpty(country_code) ? "" : country_code.Trim();
                m_data.AreaCode = string.IsNullOrEmpty(area_code) ? "" : area_code.Trim();
                m_data.Number = string.IsNullOrEmpty(number) ? "" : number.Trim();
                m_data.Extension = string.IsNullOrEmpty(ext) ? "" : ext.Trim();
                m_data.IsDefault = m_ctrlDefault.IsDefault;
                return m_data;
            }
            // Labels come from the type combo. A label missing from the items is appended and
            // selected, so the list can grow past its nine fixed entries.
            set
            {
                m_data = value;

                //类型(确实存在着类型不在item中的情况)
                if (string.IsNullOrEmpty(value.Label))
                {
                    m_cboType.SelectedIndex = 1;
                }
                else
                {
                    bool existed = false;
                    foreach (string label in m_cboType.Properties.Items)
                    {
                        if (label == value.Label)
                        {
                            m_cboType.SelectedItem = label;
                            existed = true;
                            break;
                        }
                    }
                    if (!existed)
                        m_cboType.SelectedIndex = m_cboType.Properties.Items.Add(value.Label);
                }

                //号码
                string number = PELDEBEX.Library.CommonLibrary.Format.FormatPhoneNumber(value.CountryCode, value.AreaCode, value.Number, value.Extension);
                // The parts are formatted into one string and parsed back, so the box shows the
                // same normalised form that typing produces, and the checkmark follows the
                // parser's validity result.
                m_txtContent.Text = PELDEBEX.Library.CommonLibrary.Format.ParsePhoneNumber(number, out string country_code, out string area_code, out string local_number, out string ext, out bool validated);
                m_picValidated.Visible = validated;

                //是否为默认号码
                m_ctrlDefault.IsDefault = value.IsDefault;
                // Default numbers are shown in bold. For other numbers, UseFont is set to false so
                // the regular appearance font applies again.
                if (value.IsDefault)
                {
                    //加粗控制
                    m_cboType.Properties.Appearance.Font = new Font(m_cboType.Properties.Appearance.Font, FontStyle.Bold);
                    m_cboType.Properties.Appearance.Options.UseFont = true;
                    m_txtContent.Properties.Appearance.Font = new Font(m_txtContent.Properties.Appearance.Font, FontStyle.Bold);
                    m_txtContent.Properties.Appearance.Options.UseFont = true;
                }
                else
                {
                    //取消加粗
                    m_cboType.Properties.Appearance.Font = new Font(m_cboType.Properties.Appearance.Font, FontStyle.Regular);
                    m_cboType.Properties.Appearance.Options.UseFont = false;
                    m_txtContent.Properties.Appearance.Font = new Font(m_txtContent.Properties.Appearance.Font, FontStyle.Regular);
                    m_txtContent.Properties.Appearance.Options.UseFont = false;
                }
            }
        }

        /// <summary>
        /// 设置是否可用
        /// </summary>
        public override void SetEnabled(bool isEnabled)
        {
            // When disabled, both editors become read-only, and the buttons and the checkmark are
            // hidden rather than greyed out.
            m_cboType.Properties.ReadOnly = m_txtContent.Properties.ReadOnly = !isEnabled;
            m_cmdDelete.Visible = m_cmdEdit.Visible = m_picValidated.Visible = isEnabled;
        }
    }
}
