using GTA.Native;

namespace LanviTec.UI
{
    /// <summary>
    /// Wrapper class for render target.
    /// </summary>
    public class RenderTarget
    {
        public int Handle { get; set; }
        public string Name { get; set; }
        public int Model { get; set; }

        /// <summary>
        /// Creates a RenderTarget on an in-game model.
        /// </summary>
        /// <param name="name">Name of the RenderTarget.</param>
        /// <param name="model">Model to create the RenderTarget for.</param>
        public RenderTarget(string name, int model)
        {
            this.Name = name;
            this.Model = model;

            // Register only if missing, so instances sharing a name reuse one target.
            if (!Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_REGISTERED, name))
                Function.Call(Hash.REGISTER_NAMED_RENDERTARGET, name, 0);

            // Linking is checked by model, not by name.
            if (!Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_LINKED, model))
                Function.Call(Hash.LINK_NAMED_RENDERTARGET, model);

            // Handle stays 0 when registration failed.
            if (Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_REGISTERED, name))
                Handle = Function.Call<int>(Hash.GET_NAMED_RENDERTARGET_RENDER_ID, name);
        }

        /// <summary>
        /// Releases this RenderTarget.
        /// </summary>
        public void Release()
        {
            // Release goes by name, so other instances with this name lose their target too.
            if (Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_REGISTERED, Name))
                Function.Call(Hash.RELEASE_NAMED_RENDERTARGET, Name);
        }
    }
}
