using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace TorleTec.Effects.BlackAndWhite
{
    public class BlackAndWhiteEffect : ShaderEffect
    {
        public BlackAndWhiteEffect()
        {
            PixelShader = pixelShader;


            // Pushes the initial Input to sampler register 0 of the shader.
            UpdateShaderValue(InputProperty);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(BlackAndWhiteEffect), 0);

        /// <summary>
        /// This field initializer runs before the static constructor body, so the shader exists
        /// when its UriSource is set. It is created once, frozen, and shared by every instance.
        /// </summary>
        static PixelShader pixelShader = new PixelShader();

        static BlackAndWhiteEffect()
        {

            pixelShader.UriSource = MakePackUri("Effects/BlackAndWhite/BlackAndWhite.ps");
            pixelShader.Freeze();
        }


        /// <summary>
        ///   Gets the name of the current assembly in a way that works in
        ///   both Win 3.5 and Win4/profile/client.
        /// </summary>
        private static string AssemblyShortName
        {
            get
            {
                if (assemblyShortName == null)
                {
                    // Assembly.ToString gives "Name, Version=..., Culture=...,
                    // PublicKeyToken=...", and the text before the first comma is the short name.
                    Assembly a = typeof(BlackAndWhiteEffect).Assembly;


                    // Parse the long assembly name to get the short name.
                    assemblyShortName = a.ToString().Split(',')[0];
                }


                return assemblyShortName;
            }
        }
        static string assemblyShortName;

        ///<summary>
        /// Generate a PackUri from the given relative file path
        ///</summary>
        public static Uri MakePackUri(string relativeFile)
        {
            string uriString = "pack://application:,,,/" + AssemblyShortName + ";component/" + relativeFile;
            return new Uri(uriString);
        }
    }
}
