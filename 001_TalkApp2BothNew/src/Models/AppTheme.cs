/*
 * Holds the app theme (status bar, title bar, side menu and three article colour pairs, plus a
 * title icon and a menu logo), with defaults set in the constructor and most properties set
 * through ViewModelBase.SetProperty. Load applies JSON cached in AppTheme.dat, while Download
 * fetches JSON from ApiService, applies it and then caches it in that file. Both go through
 * LoadFromJson, which decodes the two base64 images, copies other JSON keys onto public properties
 * of the same name by reflection, and finally passes the status bar colours to
 * IStatusBarStyleManager. Exceptions are swallowed, so a failed load keeps the current values.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.ViewModels;
using Xamarin.Forms;

namespace TalkApp2BothNew.Models
{
    /// <summary>
    /// Implements ICreateTime through the CreateTime property, which LoadFromJson fills when the
    /// JSON has a CreateTime key.
    /// </summary>
    public class AppTheme : ViewModelBase, ICreateTime
    {
        /// <summary>
        /// Name of the cache file: Load reads it and Download overwrites it with the raw server
        /// JSON.
        /// </summary>
        public readonly string fileName = "AppTheme.dat";

        /// <summary>
        /// These defaults give a complete theme before any JSON is applied; LoadFromJson only
        /// overwrites properties whose keys appear in the JSON, apart from the two images, which it
        /// always resets.
        /// </summary>
        public AppTheme()
        {
            StatusBarBgColor = Color.FromHex("#fc6c6c");
            StatusBarTextColor = StatusBarTextEnum.Light;
            TitleBarBgColor = Color.FromHex("#000000");
            TitleBarTextColor = Color.FromHex("#ffffff");
            TitleBarMenuColor = Color.FromHex("#ffffff");
            // The default logo is a base64 image held in code; each time the lambda runs it
            // decodes the text into a fresh MemoryStream.
            MenuLogoImageSource = ImageSource.FromStream(() =>
            {
                return new MemoryStream(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAUAAAAFACAIAAABC8jL9AAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAA3hpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuNi1jMTQ1IDc5LjE2MzQ5OSwgMjAxOC8wOC8xMy0xNjo0MDoyMiAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wTU09Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9tbS8iIHhtbG5zOnN0UmVmPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvc1R5cGUvUmVzb3VyY2VSZWYjIiB4bWxuczp4bXA9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC8iIHhtcE1NOk9yaWdpbmFsRG9jdW1lbnRJRD0ieG1wLmRpZDo1ODAxMjkxNy1jOTFlLTQyNDYtODg3Yi03ZTEyZmYwNTlmMWEiIHhtcE1NOkRvY3VtZW50SUQ9InhtcC5kaWQ6ODdCNzNENjU3QjlBMTFFOThBQzU5ODg3REI4ODBGQzQiIHhtcE1NOkluc3RhbmNlSUQ9InhtcC5paWQ6ODdCNzNENjQ3QjlBMTFFOThBQzU5ODg3REI4ODBGQzQiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENDIDIwMTkgKE1hY2ludG9zaCkiPiA8eG1wTU06RGVyaXZlZEZyb20gc3RSZWY6aW5zdGFuY2VJRD0ieG1wLmlpZDo1ODAxMjkxNy1jOTFlLTQyNDYtODg3Yi03ZTEyZmYwNTlmMWEiIHN0UmVmOmRvY3VtZW50SUQ9InhtcC5kaWQ6NTgwMTI5MTctYzkxZS00MjQ2LTg4N2ItN2UxMmZmMDU5ZjFhIi8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+5a3TXAAADZBJREFUeNrs3XtUVHUCwHFhGF7yfsgbUeKhiCAIhI9VQ6IUDESNJNPMVtdHe9xO2x9bbZl19tSe3bT22Ou0pZla+cDnappWalKJUoKASoAC8hKUt7z2djyndV3bnLm/uXNn5vs5/JWHX/O7zHfu3Jl7f9cqcdYbgwCYJms2AUDAAAgYAAEDBAyAgAEQMAACBggYAAEDIGCAgAEQMAACBkDAAAEDIGAABAyAgAECBkDAAAgYIGAABAyAgAEQMEDAAAgYAAEDIGCAgAEQMAACBggYAAEDIGAABAwQMAACBkDAAAEDIGAABAyAgAECBkDAAAgYAAEDBAyAgAEQMEDAAAgYAAEDIGCAgAEQMAACBkDAAAEDIGAABAwQMAACBkDAAAgYIGAABAyAgAEQMEDAAAgYAAEDBAyAgAEQMAACBggYAAEDIGCAgAEQMAACBkDAAAEDIGAABAyAgAECBkDAAAgYIGAABAyAgAEQMEDAAAgYAAEDIGCAgAEQMAACBggYAAEDIGAABAwQMAACBkDAAAgYIGAABAyAgAECBkDAAAgYAAEDBAyAgAHIZWPQ0fM/WSZ/kN6+/mttXTV1rRcuNhWdq8svvHi5sVUtm09jHR3hGx8VEDHMe2iAu6ebo5Oj7R3+bk9v37W27pr6a+UXr5wpq/vmewPO69U/TvtNwjCZg1xuaH1g6XoFturqlfdGh/nKHKSuqe23z27T+9fTJ0c+PidR/lyqaltWvLjTVAMWFYmHq6P0Myrc54GUkdJ/Kato3PX52X1flra2dxvrUY0IHZI5dWTq+LDBDrb6jaC10UjBSz/R4b435lVa3rDr8E/zauu4bsl7FU+3wb7ezkZ8AA522qW5ydKfRv5Qf3//qAnvgQ0kPMTryYUTF+ckbd5TuGn3aYWf7jGRfotmJySODhI+csRwb+lnyUN3S/P6aNfp9k6LztiI5mbECqm3sKT2yDflHAPfnvRmVQrp4zW5Kcl3KfN/dHW2f3bpPW+/ONMQ9f7vvKbcHUpLypPe683LHCNkqNc+OGroR2vyH2JJr5Qv/yHtuWUp9naGfTcxOsJ3419z0qeMUGZeXu6Of3nyPun1ws7WhqiU9PicBOkttPxx/vVVWfH5egK+I9MnR767Otvd1cFA40+bFPHmC1neHoMVnpf0evHOizPdXRzoShlD/d0yp0bJH+d6T9+6TScUeMDm8zVSWIjXuy9lD/F0Ej7yrLRRf14+VaMxzraSjorfWT1T+dcOy7T84XHW1lbyx9m8p/ByQysB6ybQx3XtMxnOg+0Ejpk2IfypRZOMO68gP7c1f8q48y+ooJ+YSD/5X7ZJWlq7Pth+UpnHbG4ncgwL9JAOia2trISMFnWXz3PLU9Qwr9Bgz9Ur0wRNC7chbdsn5o0XMtQ7W/IV+2bEDM/EShwd9EhWnPxxpD3e6pX32mjUsomSY4NzM8ZQmoFMSQodFe4jf5zKmpbtB4sVe9jmeSrlotkJQ/3dZA7yu7nJ/kNcVDWvxTlJ0mECsQmntdEsy00WMtTrG4719fUTsNy/x5MLfyNnhLAQr5n3RqltXrZazcpHJ9CbcFmpUYG+Al4ZC4qqv/quQslHbrYXMyTFBMl5R/RY9lhrVR5xTogPiRzuTXICScdKj81OkD/OwMCgNeuPKfzgzflqpAVZ8fr9YrCf2+Qk9Z4FNV/feeG25j0Q5+ZsL3+cfV+WlpQ3ELAw48YM1e/UjumTI9X8ee/EsSEuTvaEJ4S3x+C5GbHyx1HszA0LClijsZ6q12nSaRPDVX6En5LMadJiLMlJstVq5I+zcdep+qY2AhZMj6sOAn1d/Yx6LdsdHeEb8moKyxEa7Dl9soCT25uvdq7fUWCUKZh5wHFRAbq+GR47KlD98xoTFUB+8q2YN07IsdJbW/I7OnsIWDwnR1sfT912p8ODPNQ/Lzdnew9XRwqUIyE6MDk2WP445Rev7Pz8rLFmYf5rYgX56fb9XrDsM0CUERLgRoT6P++trKTdr5ChXv/wuJJnblhcwLruqYQsxaAAV2c+iNZf2sTwiGECvk7/9odLxwsqjflKZPZ/Kgd73S7OdrTXmsS89F6LC7ZazZKHkuSPY5QzNywuYF1X6lDP1Qu/ErCjHSnqZ/b9o329BHzRsPvw2XMVjcadi2GXa9myt1DXvWV4iLc5nSrY2d1z8kx1W8f10CCPsBAvgSNzaaF+XJzsH50p4FS2ru7eNzfnG306hg34b//UZ1GvmEi/Vb9PFfIaaVw7Py9eu/74z2vfxkUFrHoilbU1jOvR7HghSz5s3HWqsbnd6NNR49vFwpLaZc/nmfqiqvu+LH1p3eGbV64uKKpe+vwOY31hCIn/EJfZ90XLH6eppWND3ik1zEilx3uX6q5u2fu96T5Renr7Xrvdit5VtS0f7/uekIxlyUNJWhsBJ06+uSm/s6uHgP+fr09Vmu4Tpfh8fUtr123/6VhBBSEZxYjQIWkTBJzlfqGqaffhsyqZlHoDbmzuMN3nytVfqNfU52XSVjws5syNNeuP9Q8MEPCvGFDNNmJeZmB83ND4UQJOID9xuiq/8KJ65sXtRWH+rK2tlovY/Uo73rUbjqtravx1YfbSJ48Qco3KzkNnpQNgAgaUY29nszhHwImTnd09b2/JV9vsCBhmbm56rJe7gAtUNuwoaGrpIGBAOe6uDo9kCljlv7G5feOu02o8vOdvDDO2aFaCg4jLy9Z9dKKru5eAAeUE+7llpQpYnb+sonHvF6XqnCMBw2xFhfkIuSnse59+26/Wb+8JGGbrcP6Fmy8m0Zua1zkkYJgt6ah17xcl8seZkTJStQstETDM2db9Z+QPYqvV5EyPIWBAaZU1LQVF1fLHmX1/tJBlAAgY0HEnfEDATtjBTvvgtNEEDCjtSH75lasCzqCac/9oB/WtWErAMHO9ff15h4rlj+PqbD8zNYqAAaXtOFgs5Ivc3BljhNzKkIABHVxuaBVy/wRPN8f0KSMIGFCakI+yJI9kxmnUtPQ/AcMinDhVJe2H5Y/j5+2cNiGMgAFFScfA2w8WCRlqfla8tWrui0HAsBR5h4p7RdwHNCTAfVLScAIGFNV8tfNw/gUhQwm5uxIBQ1FW1iZ/P7VtB8S8i44Y5p0cG0zAMCXuLg7WJt5wQVF1RXWzmJ1w9lgChimx1WoSRweZ/k5YzPdJMZF+Y0b6EzBMyfLcZDtbG5Oewt4vSruvi1ndakFWPAHDlISFeK19JsN/iIvpTqG1vfvA0XNChro7NjjC2Dejt+FJCZ3EjvD/dG1uYUltVW2LTruy+qb2D3eq4p66Ww+cybhHzBmRC7PHPv3qPgKGKdForOOiAqQfnX7rXEWjSgI+e6G+pLwhUsTOc1LC8GGBHj9eusJbaBhQe+d1NsJ/7YT3i/koy8pq0PysOCNOhIAtgkpuJ68eB46VtXWIeVFLmxBuxA8FCNgiNF/rZCPcrKu7d8+REjEJWVsJuXsLAeMXXay9yka4xfbPikQNlT4lUsj90wgYt3euspGNcIsfL10pKK4RMpTWRpM7YwwBw1DKq64IuUeBmRF1VpYkKzXKzdmegGEQ/QMDJwqr2A63OJJfLurTAQc77RxjrDtLwJZC1OlH5qSnt2+niAUrb3hwWoyjg5aAYRDHCypVeIN5o9v+WZGoGw86OdrOTosmYBhEb1//pt2FbIdb1Da0fn2qUtRoOekxCl/sQcAW5NP9PzRf5QvhW237TNhHWR6ujjPuGUHAMIjOrp7XPjjKdrjFsZOVlxtbRY02LzNOa6MhYBjE/qNlx8W9YzQP/QMDeQeFfZTl4+mUNjGcgGEQAwODXnj9YGNzO5viZnmHivtELFh5w4KsOMXWnSVgi9PS2rXy5d1cn3SzppaOI9+UixotyM8tZdxdBAxDKatofOqVvVyidLOt4s7KkszPjFNmH0zAFurkmeplq/K4SulnBUXVlTUtokYLC/EaHxdCwDCgonN1C57+5ExZHZvixqcD24TuhBcqsu4sAVu0y42ti5/btm7Ties9fWyNPUdKRC1YKYkK89F11SEChs56+/rf33YyZ+VH0tO3v3/AkjdFa3v3wePnTWsnTMD4SXXdtVX/OJS94sP3tn5X19RmsdtB1FpZNyREB44K9zHoA2ZVSvxHTf21tzbnv70lPzTYMzE6KDLUe3igh7enk4uTnXpuqGnYzwXO15X+2BAxTNhqz/Mz4596Za/hHrBV4qw3eOICJoq30AABAyBgAAQMEDAAAgZAwAAIGCBgAAQMgIABAgZAwAAIGAABAwQMgIABEDAAAgYIGAABAyBggIABEDAAAgZAwAABAyBgAAQMgIABAgZAwAAIGCBgAAQMgIABEDBAwAAIGAABAwQMgIABEDAAAgYIGAABAyBgAAQMEDAAAgZAwAABAyBgAAQMgIABAgZAwAAIGAABAwQMgIABEDBAwAAIGAABAyBggIABEDAAAgZAwAABAyBgAAQMEDAAAgZAwAAIGCBgAAQMgIABAgZAwAAIGAABAwQMgIABEDAAAgYIGAABAyBggIABEDAAAgZAwAABAyBgAAQMgIABAgZAwAAIGCBgAAQMgIABEDBAwAAIGAABAyBggIABEDAAAgYIGAABAyBgAAQMEDAAtfi3AAMAf4Nec2m94SUAAAAASUVORK5CYII="));
            });
            MenuTopBgColor = Color.FromHex("#000000");
            MenuTopTitleColor = Color.FromHex("#ffffff");
            MenuTopSubtitleColor = Color.FromHex("#ffffff");
            MenuBottomBgColor = Color.FromHex("#2d353c");
            MenuBottomLv1IconColor = Color.FromHex("#ffffff");
            MenuBottomLv1Color = Color.FromHex("#ffffff");
            MenuBottomLv2Color = Color.FromHex("#e5e5e5");
            MenuBottomArrowColor = Color.FromHex("#ffffff");
            MenuBottomNumBgColor = Color.FromHex("#fc6c6c");
            MenuBottomNumColor = Color.FromHex("#ffffff");
            ArticleBgColor_0 = Color.FromHex("#fc6c6c");
            ArticleTextColor_0 = Color.FromHex("#ffffff");
            ArticleBgColor_1 = Color.FromHex("#5991dd");
            ArticleTextColor_1 = Color.FromHex("#ffffff");
            ArticleBgColor_2 = Color.FromHex("#9ebf62");
            ArticleTextColor_2 = Color.FromHex("#ffffff");
        }

        private ImageSource _titleIconImageSource;
        /// <summary>
        /// Icon and title text are mutually exclusive: a non-null icon shows the icon and hides the
        /// label, and null does the reverse; both flags are recomputed only when SetProperty
        /// returns true.
        /// </summary>
        public ImageSource TitleIconImageSource
        {
            get => _titleIconImageSource;
            set
            {
                if (SetProperty(ref _titleIconImageSource, value))
                {
                    TitleIconVisible = _titleIconImageSource != null;
                    TitleLabelVisible = !TitleIconVisible;
                }
            }
        }

        private bool _titleIconVisible;
        public bool TitleIconVisible
        {
            get => _titleIconVisible;
            set => SetProperty(ref _titleIconVisible, value);
        }

        /// <summary>
        /// Starts true while _titleIconVisible starts false, which matches the null icon before the
        /// setter above has ever run.
        /// </summary>
        private bool _titleLabelVisible = true; // titleIcon沒顯示時預設顯示Title文字
        public bool TitleLabelVisible
        {
            get => _titleLabelVisible;
            set => SetProperty(ref _titleLabelVisible, value);
        }

        private ImageSource _menuLogoImageSource;
        /// <summary>
        /// Set to the embedded default by the constructor, then replaced by LoadFromJson with
        /// either the JSON logo or MenuLogo.png.
        /// </summary>
        public ImageSource MenuLogoImageSource
        {
            get => _menuLogoImageSource;
            set => SetProperty(ref _menuLogoImageSource, value);
        }

        private Color _statusBarBgColor;
        /// <summary>
        /// Also read at the end of LoadFromJson and passed as a hex string to
        /// IStatusBarStyleManager.
        /// </summary>
        public Color StatusBarBgColor
        {
            get => _statusBarBgColor;
            set => SetProperty(ref _statusBarBgColor, value);
        }

        /// <summary>
        /// Plain auto-property that, unlike the colours, does not go through SetProperty;
        /// LoadFromJson fills it from an integer JSON value.
        /// </summary>
        public StatusBarTextEnum StatusBarTextColor { get; set; } // 黑or白(DarkContent or LightContent)

        private Color _titleBarBgColor;
        /// <summary>
        /// Title bar colours; as with every Color property here, the JSON key is the property name
        /// and the value is hex without the '#' that LoadFromJson prepends.
        /// </summary>
        public Color TitleBarBgColor
        {
            get => _titleBarBgColor;
            set => SetProperty(ref _titleBarBgColor, value);
        }

        private Color _titleBarTextColor;
        public Color TitleBarTextColor
        {
            get => _titleBarTextColor;
            set => SetProperty(ref _titleBarTextColor, value);
        }

        private Color _titleBarMenuColor;
        public Color TitleBarMenuColor
        {
            get => _titleBarMenuColor;
            set => SetProperty(ref _titleBarMenuColor, value);
        }

        private Color _menuTopBgColor;
        /// <summary>
        /// Menu top colours, overridden only by JSON keys with exactly these property names.
        /// </summary>
        public Color MenuTopBgColor
        {
            get => _menuTopBgColor;
            set => SetProperty(ref _menuTopBgColor, value);
        }

        private Color _menuTopTitleColor;
        public Color MenuTopTitleColor
        {
            get => _menuTopTitleColor;
            set => SetProperty(ref _menuTopTitleColor, value);
        }

        private Color _menuTopSubtitleColor;
        public Color MenuTopSubtitleColor
        {
            get => _menuTopSubtitleColor;
            set => SetProperty(ref _menuTopSubtitleColor, value);
        }

        private Color _menuBottomBgColor;
        /// <summary>
        /// Menu bottom colours, each overridable per key from JSON like the rest; Lv1 and Lv2 are
        /// separate slots, and NumBg and Num form a background and text pair.
        /// </summary>
        public Color MenuBottomBgColor
        {
            get => _menuBottomBgColor;
            set => SetProperty(ref _menuBottomBgColor, value);
        }

        private Color _menuBottomLv1IconColor;
        public Color MenuBottomLv1IconColor
        {
            get => _menuBottomLv1IconColor;
            set => SetProperty(ref _menuBottomLv1IconColor, value);
        }

        private Color _menuBottomLv1Color;
        public Color MenuBottomLv1Color
        {
            get => _menuBottomLv1Color;
            set => SetProperty(ref _menuBottomLv1Color, value);
        }

        private Color _menuBottomLv2Color;
        public Color MenuBottomLv2Color
        {
            get => _menuBottomLv2Color;
            set => SetProperty(ref _menuBottomLv2Color, value);
        }

        private Color _menuBottomArrowColor;
        public Color MenuBottomArrowColor
        {
            get => _menuBottomArrowColor;
            set => SetProperty(ref _menuBottomArrowColor, value);
        }

        private Color _menuBottomNumBgColor;
        public Color MenuBottomNumBgColor
        {
            get => _menuBottomNumBgColor;
            set => SetProperty(ref _menuBottomNumBgColor, value);
        }

        private Color _menuBottomNumColor;
        public Color MenuBottomNumColor
        {
            get => _menuBottomNumColor;
            set => SetProperty(ref _menuBottomNumColor, value);
        }

        private Color _articleBgColor_0;
        /// <summary>
        /// Three article colour pairs suffixed _0 to _2, where each BgColor goes with the TextColor
        /// of the same number.
        /// </summary>
        public Color ArticleBgColor_0
        {
            get => _articleBgColor_0;
            set => SetProperty(ref _articleBgColor_0, value);
        }

        private Color _articleTextColor_0;
        public Color ArticleTextColor_0
        {
            get => _articleTextColor_0;
            set => SetProperty(ref _articleTextColor_0, value);
        }

        private Color _articleBgColor_1;
        public Color ArticleBgColor_1
        {
            get => _articleBgColor_1;
            set => SetProperty(ref _articleBgColor_1, value);
        }

        private Color _articleTextColor_1;
        public Color ArticleTextColor_1
        {
            get => _articleTextColor_1;
            set => SetProperty(ref _articleTextColor_1, value);
        }

        private Color _articleBgColor_2;
        public Color ArticleBgColor_2
        {
            get => _articleBgColor_2;
            set => SetProperty(ref _articleBgColor_2, value);
        }

        private Color _articleTextColor_2;
        public Color ArticleTextColor_2
        {
            get => _articleTextColor_2;
            set => SetProperty(ref _articleTextColor_2, value);
        }

        /// <summary>
        /// Filled from a JSON CreateTime key through the explicit JToken-to-DateTime conversion;
        /// the constructor never sets it, so without that key it stays default(DateTime).
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Applies the cached theme only if the file service returns non-empty text; a null or
        /// empty result leaves the current values, and any exception, including one from the file
        /// service, is swallowed.
        /// </summary>
        public void Load()
        {
            try
            {
                string themeJSON = DependencyService.Get<IFileSaveAndLoad>().LoadFile(fileName);
                if (!string.IsNullOrEmpty(themeJSON))
                {
                    LoadFromJson(themeJSON);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// If GetAppTheme throws, nothing is applied or saved; otherwise the JSON is applied first
        /// and then written unchanged to AppTheme.dat, so a later Load reapplies it without a
        /// request.
        /// </summary>
        public async Task Download()
        {
            try
            {
                string themeJSON = await ApiService.GetAppTheme();
                LoadFromJson(themeJSON);
                DependencyService.Get<IFileSaveAndLoad>().SaveFile(fileName, themeJSON);
            }
            catch (Exception ex) { }
        }

        private void LoadFromJson(string setJSON)
        {
            try
            {
                // JObject.Parse throws on text that is not a JSON object, and the catch then
                // leaves every property untouched.
                JObject setJObj = JObject.Parse(setJSON);
                // A missing key and an empty string both mean no icon, and setting null makes the
                // title label show instead.
                if (setJObj["TitleIconBase64"] != null && !string.IsNullOrEmpty(setJObj["TitleIconBase64"].ToString()))
                {
                    // The lambda captures setJObj, so the base64 text is decoded only when the
                    // lambda runs as the image is loaded, not during this method.
                    TitleIconImageSource = ImageSource.FromStream(() =>
                   {
                       return new MemoryStream(Convert.FromBase64String(setJObj["TitleIconBase64"].ToString()));
                   });
                }
                else
                {
                    TitleIconImageSource = null;
                }

                if (setJObj["MenuLogoBase64"] != null && !string.IsNullOrEmpty(setJObj["MenuLogoBase64"].ToString()))
                {
                    MenuLogoImageSource = ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(Convert.FromBase64String(setJObj["MenuLogoBase64"].ToString()));
                    });
                }
                else
                {
                    // The fallback is the MenuLogo.png file, not the constructor's base64 default,
                    // so any theme JSON without MenuLogoBase64 replaces that default.
                    MenuLogoImageSource = ImageSource.FromFile("MenuLogo.png");
                }

                // GetProperties returns the public instance properties, inherited ones included,
                // and each is matched to a JSON key spelled exactly like the property name.
                PropertyInfo[] properties = GetType().GetProperties();
                foreach (PropertyInfo property in properties)
                {
                    JToken token = setJObj[property.Name];
                    if (token != null)
                    {
                        // Dispatch is on the full type name; other types such as bool and
                        // ImageSource fall to default, so TitleIconVisible, TitleLabelVisible and
                        // the two images are never set by this loop.
                        switch (property.PropertyType.FullName)
                        {
                            case "System.String":
                                property.SetValue(this, token.ToString());
                                break;
                            case "Xamarin.Forms.Color":
                                // JSON colours omit the '#': a value "fc6c6c" becomes
                                // Color.FromHex("#fc6c6c").
                                property.SetValue(this, Color.FromHex("#" + token.ToString()));
                                break;
                            case "System.DateTime":
                                // The explicit conversion throws on a token that cannot become a
                                // DateTime; that ends the loop, keeps the properties already set,
                                // and skips the status bar update below.
                                property.SetValue(this, (DateTime)token);
                                break;
                            case "TalkApp2BothNew.Enums.StatusBarTextEnum":
                                // The token is read as an integer and cast, so 1 becomes
                                // (StatusBarTextEnum)1; the cast does not check that the number is
                                // a defined member.
                                property.SetValue(this, (StatusBarTextEnum)Convert.ToInt32(token));
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Runs after the loop so the status bar gets the colour and text style just
                // loaded; the background colour is passed as a hex string through GetHexString.
                DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(StatusBarBgColor.GetHexString(), StatusBarTextColor);
            }
            catch (Exception ex) { }
        }
    }
}
