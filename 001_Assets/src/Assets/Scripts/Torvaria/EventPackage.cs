namespace Torvaria
{
    /// <summary>
    /// 패키지 이벤트(EventPackageInfo)의 이미지 자리.
    /// 이벤트 XML 의 image 목록 순서 그대로 EventPackageInfo.mImageUrls 에 들어가고 PackageEvent 가 그 자리로 읽는다:
    /// 0 = 패키지 큰 이미지, 1~3 = 상품 버튼 (상품이 하나면 1 = 버튼, 2 = 산 뒤의 버튼), 4 = 산 뒤의 상품 버튼.
    /// </summary>
    public static class EventPackage
    {
        public enum ShowTable
        {
            Main,
            Button1,
            Button2,
            Button3,
            Bought,

            Null,
        }
    }
}
