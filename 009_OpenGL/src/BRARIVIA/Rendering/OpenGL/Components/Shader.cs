/*
 * Wraps one linked OpenGL program built from up to four GLSL source files (vertex, fragment,
 * geometry, compute), each read from disk, compiled and attached only when its path is given.
 * Compile failures print the driver's info log and construction carries on, so a bad stage
 * surfaces again at link time, where a failure prints the program log and breaks into an attached
 * debugger. After linking, the stage objects are detached and deleted so that only the program
 * object remains. Callers bind the program with Use before calling the SetUniform overloads, and
 * release it with Dispose.
 */
using System.Runtime.CompilerServices;
using OpenTK.Graphics;
using OpenTK.Mathematics;
using OpenTK.Graphics.OpenGL;

namespace BRARIVIA.Rendering.OpenGL.Components;

public class Shader
{
    bool disposedValue = false;
    
    /// <summary>
    /// Every path is optional and a null path skips that stage entirely. All files are read before
    /// any GL object is created, so an unreadable file throws before anything needs cleaning up.
    /// </summary>
    public Shader(string vertexPath = null, string fragmentPath = null, string geometryPath = null, string computePath = null)
    {
        var vertexCode = vertexPath == null ? null : File.ReadAllText(vertexPath);
        var fragmentCode = fragmentPath == null ? null : File.ReadAllText(fragmentPath);
        var geomCode = geometryPath == null ? null : File.ReadAllText(geometryPath);
        var computeCode = computePath == null ? null : File.ReadAllText(computePath);
        
        ShaderHandle? vertex = null;
        if (vertexPath != null) {
            vertex = GL.CreateShader(ShaderType.VertexShader);
            GL.ShaderSource(vertex.Value, vertexCode);
        }

        ShaderHandle? fragment = null;
        if (fragmentPath != null) {
            fragment = GL.CreateShader(ShaderType.FragmentShader);
            GL.ShaderSource(fragment.Value, fragmentCode);
        }
        
        ShaderHandle? geometry = null;
        if (geometryPath != null) {
            geometry = GL.CreateShader(ShaderType.GeometryShader);
            GL.ShaderSource(geometry.Value, geomCode);
        }
        
        ShaderHandle? compute = null;
        if (computePath != null) {
            compute = GL.CreateShader(ShaderType.ComputeShader);
            GL.ShaderSource(compute.Value, computeCode);
        }

        // On a failed compile the log is only written to the console. Nothing is thrown, and the
        // broken shader is still attached and linked below.
        if (vertex.HasValue) {
            GL.CompileShader(vertex.Value);
            var status = -1;
            GL.GetShaderi(vertex.Value, ShaderParameterName.CompileStatus, out status);
            if (status == 0) {
                string infoLog = "";
                
                GL.GetShaderInfoLog(vertex.Value, out infoLog);
                Console.WriteLine(infoLog);
            }
        }

        if (fragment.HasValue) {
            GL.CompileShader(fragment.Value);
            var status = -1;
            
            GL.GetShaderi(fragment.Value, ShaderParameterName.CompileStatus, out status);
            if (status == 0) {
                string infoLog = "";
                
                GL.GetShaderInfoLog(fragment.Value, out infoLog);
                Console.WriteLine(infoLog);
            }
        }
        
        if (geometry.HasValue) {
            GL.CompileShader(geometry.Value);
            var status = -1;
            
            GL.GetShaderi(geometry.Value, ShaderParameterName.CompileStatus, out status);
            if (status == 0) {
                string infoLog = "";
                
                GL.GetShaderInfoLog(geometry.Value, out infoLog);
                Console.WriteLine(infoLog);
            }
        }
        
        if (compute.HasValue) {
            GL.CompileShader(compute.Value);
            var status = -1;
            
            GL.GetShaderi(compute.Value, ShaderParameterName.CompileStatus, out status);
            if (status == 0) {
                string infoLog = "";
                
                GL.GetShaderInfoLog(compute.Value, out infoLog);
                Console.WriteLine(infoLog);
            }
        }

        // The program is created only after all stages have compiled, and it receives exactly the
        // stages that were created above.
        Handle = GL.CreateProgram();
        
        if (vertex.HasValue) {
            GL.AttachShader(Handle, vertex.Value);
        }
        
        if (fragment.HasValue) {
            GL.AttachShader(Handle, fragment.Value);
        }
        
        if (geometry.HasValue) {
            GL.AttachShader(Handle, geometry.Value);
        }
        
        if (compute.HasValue) {
            GL.AttachShader(Handle, compute.Value);
        }

        GL.LinkProgram(Handle);

        var linkStatus = -1;
        GL.GetProgrami(Handle, ProgramPropertyARB.LinkStatus, out linkStatus);
        // A link failure prints the log and breaks into the debugger if one is attached. The
        // constructor then continues and keeps the unusable handle.
        if (linkStatus == 0) {
            string infoLog;
            
            GL.GetProgramInfoLog(Handle, out infoLog);
            Console.WriteLine(infoLog);

            System.Diagnostics.Debugger.Break();
        }

        // The linked program does not need its stage objects, so they are detached first. The
        // deletes that follow can then free them at once, instead of waiting for the program to be
        // deleted.
        if (vertex.HasValue) {
            GL.DetachShader(Handle, vertex.Value);
        }
        
        if (fragment.HasValue) {
            GL.DetachShader(Handle, fragment.Value);
        }
        
        if (geometry.HasValue) {
            GL.DetachShader(Handle, geometry.Value);
        }
        
        if (compute.HasValue) {
            GL.DetachShader(Handle, compute.Value);
        }

        if (vertex.HasValue) {
            GL.DeleteShader(vertex.Value);
        }
        
        if (fragment.HasValue) {
            GL.DeleteShader(fragment.Value);
        }
        
        if (geometry.HasValue) {
            GL.DeleteShader(geometry.Value);
        }
        
        if (compute.HasValue) {
            GL.DeleteShader(compute.Value);
        }

        // GLX.AssertThrow is checked against ErrorCode.NoError once, after all the compile, link
        // and cleanup calls.
        GLX.AssertThrow(ErrorCode.NoError);
    }

    private ProgramHandle _handle;
    public ProgramHandle Handle {
        get => _handle;
        set => _handle = value;
    }

    /// <summary>
    /// Use must come before any SetUniform call, because glUniform* writes to whichever program is
    /// currently in use, not to Handle.
    /// </summary>
    public void Use()
    {
        GL.UseProgram(Handle);
    }
    
    public void StopUse() {
        GL.UseProgram(ProgramHandle.Zero);
    }

    /// <summary>
    /// Returns -1 when the name is not an active attribute of the linked program.
    /// </summary>
    public int GetAttribLocation(string attribName) {
        return GL.GetAttribLocation(Handle, attribName);
    }
        
    /// <summary>
    /// Each setter looks up the location by name on every call. A name the linker dropped or never
    /// saw gives -1, and GL silently ignores writes to -1.
    /// </summary>
    public void SetUniform(string attribName, float value) {
        GL.Uniform1f(GL.GetUniformLocation(Handle, attribName), value);
    }

    /// <summary>
    /// GLSL bool uniforms are set through the int entry point, so true becomes 1 and false becomes
    /// 0.
    /// </summary>
    public void SetUniform(string attribName, bool value) {
        GL.Uniform1i(GL.GetUniformLocation(Handle, attribName), value ? 1 : 0);
    }

    public void SetUniform(string attribName, Vector2i value) {
        GL.Uniform2i(GL.GetUniformLocation(Handle, attribName), in value);
    }

    public void SetUniform(string attribName, Vector4 value) {
        GL.Uniform4f(GL.GetUniformLocation(Handle, attribName), in value);
    }

    public void SetUniform(string attribName, int value) {
        GL.Uniform1i(GL.GetUniformLocation(Handle, attribName), value);
    }
        
    /// <summary>
    /// The transpose flag is passed through to GL unchanged and defaults to false.
    /// </summary>
    public void SetUniform(string attribName, in Matrix4 value, bool transpose = false) {
        GL.UniformMatrix4f(GL.GetUniformLocation(Handle, attribName), transpose, in value);
    }
        
    /// <summary>
    /// Deletes the program only when the handle is non-zero.
    /// </summary>
    public void Dispose()
    {
        if (Handle != ProgramHandle.Zero) {
            GL.DeleteProgram(Handle);
        }
    }
}
