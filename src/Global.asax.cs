/*
 * Starts a repeating background timer when the application boots, but only if settinghelper
 * initialises without error and robot mode is off. Each tick hands the saved startup HttpContext
 * to settinghelper and passes it to spider.DoGet. The timer, the spider and the saved context are
 * instance fields shared by the start, tick and end handlers. If robot mode is switched on later,
 * the next tick stops the timer, and nothing here starts it again.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Timers;


namespace eldaria.web
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Stays null when initialisation fails or robot mode is on, which is why Application_End
        /// checks it.
        /// </summary>
        private System.Timers.Timer m_timerSpider = null;
        private spider m_spider = null;
        private HttpContext m_context;

        protected void Application_Start(object sender, EventArgs e)
        {
            int errCode = settinghelper.Init();
            if (errCode == 0)
            {
                settinghelper.InitConfigs();
                if (!settinghelper.IsUseRobot())
                {
                    m_timerSpider = new System.Timers.Timer();
                    m_spider = new spider();
                    m_timerSpider.Elapsed += new ElapsedEventHandler(m_timerSpider_Elapsed);
                    m_timerSpider.Interval = settinghelper.GetInterval();
                    m_timerSpider.Start();
                }
            }
            // Saved for the timer, because Elapsed runs on a thread-pool thread where
            // HttpContext.Current is null, so each tick reuses this startup context.
            m_context = this.Context;
        }

        protected void Application_End(object sender, EventArgs e)
        {
            if (m_timerSpider != null)
            {
                m_timerSpider.Stop();
            }
        }
        public void m_timerSpider_Elapsed(object sender, ElapsedEventArgs e)
        {
            settinghelper.SetHttpContext(m_context);
            if (settinghelper.IsUseRobot())
            {
                // Stopping here leaves the timer idle for the rest of the application's life.
                m_timerSpider.Stop();
            }
            else
            {
                if (m_spider != null)
                {
                    m_spider.DoGet(m_context);
                }
            }
        }
    }
}
