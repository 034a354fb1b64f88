#pragma warning disable
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace lorreBex
{
    /// <summary>
    /// A UserControl that keeps the request state in m_ fields and reports progress through
    /// OnDateArrived, OnReadyStateChange and OnDateErr.
    /// </summary>
    public class XmlHttpDownloader : UserControl
    {
        /// <summary>
        /// Indices 0 to 4 hold the five XMLHTTP ready states with their descriptions, so index 4
        /// gives the "DONE" entry. Indices 5 to 10 give an empty string, and index 11 or more
        /// throws IndexOutOfRangeException.
        /// </summary>
        string[] DownState = { "UNSENT", "OPENED:send方法已经被调用", "HEADERS_RECEIVED:send方法，服务器已经产生了响应头部", "LOADING:接收到响应体", "DONE:文件传输结束", "" , "", "", "", "", "" };

        private string m_DownStatusInfo;
        private object m_xmlDown;
        private bool m_Sync;
        private string m_SaveFile;
        private bool m_DownOK;
        /// <summary>
        /// This value is exposed read-only through 开始下载时间.
        /// </summary>
        private long m_StartTime;
        private string m_url;
        private string m_ResponseText;
        private long m_index;
        private string m_WebCode;
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// This container holds timer1, so the timer goes away with the container.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private long m_SaveFileMode;

        #region 对外事件
        /// <summary>
        /// 收到文件时触发
        /// </summary>
        public event EventHandler OnDateArrived;

        /// <summary>
        /// 状态变化时触发
        /// </summary>
        public event EventHandler OnReadyStateChange;

        /// <summary>
        /// 出现错误时触发
        /// </summary>
        public event EventHandler OnDateErr;
        #endregion


        /// <summary>
        /// 载入XMLhttp状态表
        /// </summary>
        #region 载入XMLhttp状态表
        void 载入XMLhttp状态表()
        {
        }
        #endregion


        /// <summary>
        /// 初始化
        /// </summary>
        #region 初始化
        public XmlHttpDownloader()
        {
            // This must run first. It creates timer1 and hooks up Tick, Load and ControlRemoved,
            // so touching timer1 before this call gives a NullReferenceException.
            InitializeComponent();
            m_SaveFileMode = 2;
        }
        #endregion


        /// <summary>
        /// 创建XMLHTTP对象
        /// </summary>
        #region 创建XMLHTTP对象
        private object 创建XMLHTTP对象(bool Server端)
        {
            return Microsoft.VisualBasic.Interaction.CreateObject(Server端 ? "MSXML2.ServerXMLHTTP" : "Microsoft.XMLHTTP");
        }
        #endregion


        /// <summary>
        /// 请求状态
        /// </summary>
        #region 请求状态
        public long ReadyStateNow { get { return m_xmlDown == null ? 0 : ((dynamic)m_xmlDown).readyState; } }
        #endregion


        /// <summary>
        /// 指定序号
        /// </summary>
        #region 指定序号
        public long CoIndex
        {
            get { return m_index; }
            // Any long is stored unchecked, including negative values and zero.
            set { m_index = value; }
        }
        #endregion


        /// <summary>
        /// 用于设置或获取非UTF-8编码字符:utf-8、gb2312...
        /// </summary>
        #region 用于设置或获取非UTF-8编码字符:utf-8、gb2312...

        public string WebCode { get { return m_WebCode; } set { m_WebCode = value; } }
        #endregion


        /// <summary>
        /// 用于保存到文件的完整路径
        /// </summary>
        #region 用于保存到文件的完整路径

        public string SaveFile { get { return m_SaveFile; } set { m_SaveFile = value; } }
        #endregion


        /// <summary>
        /// 返回状态
        /// </summary>
        #region 返回状态
        public long StatusNow { get { return m_xmlDown == null ? 0 : ((dynamic)m_xmlDown).status; } }
        #endregion


        /// <summary>
        /// 只读表示返回的状态信息
        /// </summary>
        #region 只读表示返回的状态信息
        public string StatusTextNow { get { return m_xmlDown == null ? null : ((dynamic)m_xmlDown).statusText; } }
        #endregion


        /// <summary>
        /// 下载状态
        /// </summary>
        #region 下载状态
        public string DownStatusInfo { get { return m_DownStatusInfo; } }
        #endregion


        /// <summary>
        /// 只读表示是否已下载完
        /// </summary>
        #region 只读表示是否已下载完
        public bool DownOK { get { return m_DownOK; } }
        #endregion


        /// <summary>
        /// 开始下载时间
        /// </summary>
        #region 开始下载时间
        public long 开始下载时间 { get { return m_StartTime; } }
        #endregion


        /// <summary>
        /// 爬取的地址
        /// </summary>
        #region 爬取的地址
        public string url { get { return m_url; } }
        #endregion
        #region 读取相应的http头

        /// <summary>
        /// 方法返回该报头中的 Server 域的值
        /// </summary>
        #region 方法返回该报头中的 Server 域的值
        public string getResponseHeaderNowServer { get { return 响应头("Server"); } }
        #endregion


        /// <summary>
        /// 方法返回该报头中的 Content-Type 域的值
        /// </summary>
        #region 方法返回该报头中的 Content-Type 域的值
        public string getResponseHeaderNowContent_Type { get { return 响应头("Content-Type"); } }
        #endregion


        /// <summary>
        /// 方法返回该报头中的 Content-Length 域的值
        /// 表示返回数据的长度(字节数)
        /// 如果http 响应报文头中，没有包含 Content-Length，则该方法返回 null
        /// </summary>
        #region 方法返回该报头中的 Content-Length 域的值
        public string getResponseHeaderNowContent_Length { get { return 响应头("Content-Length"); } }
        #endregion


        /// <summary>
        /// 方法返回该报头中的 Content-Location 域的值
        /// </summary>
        #region 方法返回该报头中的 Content-Location 域的值
        public string getResponseHeaderNowContent_Location { get { return 响应头("Content-Location"); } }
        #endregion


        /// <summary>
        /// 方法返回该报头中的 Content-Disposition 域的值
        /// </summary>
        #region 方法返回该报头中的 Content-Disposition 域的值
        public string getResponseHeaderNowContent_Disposition { get { return 响应头("Content-Disposition"); } }
        #endregion


        /// <summary>
        /// 请求实例返回的整个格式化好的HTTP响应头部信息
        /// </summary>
        #region 请求实例返回的整个格式化好的HTTP响应头部信息
        public string GetAllResponseHeadersNow { get { return m_xmlDown == null ? null : ((dynamic)m_xmlDown).getAllResponseHeaders(); } }
        #endregion


        /// <summary>
        /// 返回指定报头域的值，报头中没有该域时返回 null
        /// </summary>
        #region 返回指定报头域的值
        private string 响应头(string 域)
        {
            string 值 = m_xmlDown == null ? null : ((dynamic)m_xmlDown).getResponseHeader(域);
            return string.IsNullOrEmpty(值) ? null : 值;
        }
        #endregion
        #endregion


        /// <summary>
        /// 返回二进制数据，开发者可以使用嗅探技巧，确定内容类型
        /// </summary>
        #region 返回二进制数据，开发者可以使用嗅探技巧，确定内容类型
        public byte[] ResponseBodyNow { get { return m_xmlDown == null ? null : ((dynamic)m_xmlDown).responseBody; } }
        #endregion


        /// <summary>
        /// 返回字符串数据
        /// </summary>
        #region 返回字符串数据
        public string ResponseTextNow { get { return m_xmlDown == null ? null : ((dynamic)m_xmlDown).responseText; } }
        #endregion


        /// <summary>
        /// 返回字符串数据
        /// </summary>
        #region 返回字符串数据
        public string ResponseText { get { return m_ResponseText; } }
        #endregion


        #region 窗体事件代码
        #region 窗体加载时的事件

        private void yyXMLHttpDownload_Load(object sender, EventArgs e)
        {
        }
        #endregion
        #region 导航表当前行发生变化后的事件
        private void bindingSource1_CurrentChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region 时钟事件
        /// <summary>
        /// The Windows Forms timer raises Tick on the UI thread, and only while Enabled is true.
        /// InitializeComponent never sets Enabled or Interval, so the timer stays off until Send starts
        /// it, with the default 100 ms interval.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            long state = ReadyStateNow;
            if (m_DownStatusInfo != DownState[state])
            {
                m_DownStatusInfo = DownState[state];
                OnReadyStateChange?.Invoke(this, EventArgs.Empty);
            }
            if (state != 4)
                return;
            timer1.Stop();
            string err = null;
            try
            {
                if (StatusNow != 200)
                    err = $"{StatusNow} {StatusTextNow}";
                else
                {
                    m_ResponseText = string.IsNullOrEmpty(m_WebCode) ? ResponseTextNow : ADODBStreamObj2Txt(ResponseBodyNow, m_WebCode);
                    if (!string.IsNullOrEmpty(m_SaveFile))
                    {
                        dynamic 流 = Microsoft.VisualBasic.Interaction.CreateObject("ADODB.Stream");
                        流.Type = 1;
                        流.Open();
                        流.Write(ResponseBodyNow);
                        流.SaveToFile(m_SaveFile, (int)m_SaveFileMode);
                        流.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }
            if (err != null)
            {
                下载出错(err);
                return;
            }
            m_DownOK = true;
            OnDateArrived?.Invoke(this, EventArgs.Empty);
        }
        #endregion


        /// <summary>
        /// 出现错误时停止时钟，记下错误信息并触发OnDateErr
        /// </summary>
        #region 下载出错
        private void 下载出错(string 信息)
        {
            timer1.Stop();
            m_DownStatusInfo = 信息;
            OnDateErr?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #endregion
        /// <summary>
        /// 将ADODB.Stream对象保存的内容，转成文本
        /// </summary>
        #region 将ADODB.Stream对象保存的内容，转成文本
        /// <param name="ob">写入ADODB.Stream的二进制数据</param>
        /// <param name="charset">charset:gb2312|utf-8|...</param>
        /// <returns></returns>
        public string ADODBStreamObj2Txt(object ob, string charset)
        {
            dynamic 流 = Microsoft.VisualBasic.Interaction.CreateObject("ADODB.Stream");
            流.Type = 1;
            流.Open();
            流.Write(ob);
            流.Position = 0;
            流.Type = 2;
            流.Charset = charset;
            string txt = 流.ReadText();
            流.Close();
            return txt;
        }
        #endregion
        #region 当控件的值有变化时，再重新打开控件的话，才会应用到下载连接URL
        /// <summary>
        /// This is wired to ControlRemoved in InitializeComponent.
        /// </summary>
        private void yyXMLHttpDownload_ControlRemoved(object sender, ControlEventArgs e)
        {
        }
        #endregion


        /// <summary>
        /// 初始化URL资源传输
        /// </summary>
        #region 初始化URL资源传输
        public void Open(string method, string url, string sSavePath)
        {
            m_SaveFile = sSavePath;
            Open(method, url);
        }
        #endregion


        /// <summary>
        /// 初始化URL资源传输
        /// </summary>
        #region 初始化URL资源传输
        public void Open(string method, string url)
        {
            m_url = url;
            m_DownOK = false;
            m_ResponseText = null;
            try
            {
                m_xmlDown = 创建XMLHTTP对象(false);
                ((dynamic)m_xmlDown).open(method, url, true);
                m_DownStatusInfo = DownState[ReadyStateNow];
            }
            catch (Exception ex)
            {
                下载出错(ex.Message);
            }
        }
        #endregion


        #region 用来传递与页面请求相关的HTTP头部消息
        /// <summary>
        /// 用来传递与页面请求相关的HTTP头部消息
        /// Header:头名称
        /// Value:值
        /// </summary>
        public void SetRequestHeader(string Header, string Value)
        {
            ((dynamic)m_xmlDown).setRequestHeader(Header, Value);
        }
        #endregion


        /// <summary>
        /// 发送请求
        /// </summary>
        #region 发送请求

        public void Send(string txt)
        {
            m_StartTime = DateTime.Now.Ticks;
            try
            {
                ((dynamic)m_xmlDown).send(txt);
                timer1.Start();
            }
            catch (Exception ex)
            {
                下载出错(ex.Message);
            }
        }

        /// <summary>
        /// This overload sends with no body text, unlike Send(string).
        /// </summary>
        public void Send()
        {
            Send(null);
        }
        #endregion



        /// <summary>
        /// 中断请求
        /// </summary>
        #region 中断请求
        public void Close()
        {
            timer1.Stop();
            if (m_xmlDown != null)
                ((dynamic)m_xmlDown).abort();
        }
        #endregion


        /// <summary>
        /// 释放资源：连同容器释放timer1
        /// </summary>
        #region 释放资源
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// The container is created before timer1 so that the timer is registered in it.
        /// ResumeLayout(false) ends the suspended block without forcing an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            this.Load += new EventHandler(this.yyXMLHttpDownload_Load);
            this.ControlRemoved += new ControlEventHandler(this.yyXMLHttpDownload_ControlRemoved);
            this.ResumeLayout(false);
        }
    }
}
