/*
 * Creates its Device once in the constructor and keeps that same instance.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class WebLoginCreateApiRequest
  {
    // コンストラクタ
    public WebLoginCreateApiRequest()
    {
      Device = new Device();
    }

    public Device Device { get; set; }
  }
}
