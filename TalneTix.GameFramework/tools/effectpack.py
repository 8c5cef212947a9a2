#!/usr/bin/env python3
"""Writes MonoGame effects (.xnb holding MGFX v10 with GLSL, for DesktopGL) from small text descriptions,
since MonoGame's effect compiler does not run on Linux.

usage: effectpack.py OUTDIR ROOT...
Every ROOT/**/NAME.effect becomes OUTDIR/<name of ROOT>/**/NAME.xnb, i.e. the asset "<name of ROOT>/**/NAME".

A description holds one statement a line ('#' starts a comment):
  param NAME TYPE[COUNT] [FILTER ADDRESS]
      TYPE is bool, float, float2, float3, float4, float4x4, texture2d or texturecube; [COUNT] makes an array.
      A texture is read by every pixel shader as `uniform sampler2D/samplerCube NAME`, on texture slots 0, 1, ...
      in statement order; FILTER (linear, point) and ADDRESS (wrap, clamp) give it a sampler state, and without
      them the device's sampler state is used (as SpriteBatch effects need).
  technique NAME VS PS
      One pass. VS and PS are GLSL 1.10 files relative to the description; FILE:DEFINE adds `#define DEFINE`;
      VS '-' keeps the bound vertex shader (a SpriteBatch effect then reads vTexCoord0 and vFrontColor).
The tool puts before each shader:
  - a comment naming the effect: GL programs are cached by GLSL text, so every effect's text must differ;
  - `uniform vec4 Globals[N]`, holding every non-texture parameter in statement order, one register per
    scalar or vector and four per float4x4, with a #define giving each parameter its name (arrays take an
    index: gSkinXfs(0)); a matrix comes out as mat4 in XNA's row-vector order, so `pos * gWorldXf` works;
  - in vertex shaders, `vec4 fixup(vec4 clip)`: MonoGame's posFixup (flip while a render target is bound) and
    Direct3D to GL depth; write `gl_Position = fixup(clip);`
  - in pixel shaders, the sampler uniforms.
Vertex attributes are named after their vertex element: `attribute vec4 a_<VertexElementUsage><index>;`,
for example a_Position0, a_TextureCoordinate0, a_BlendWeight4.
When glslangValidator is installed, every shader is checked with it as desktop GLSL 1.10.
"""
import re
import shutil
import struct
import subprocess
import sys
from pathlib import Path

# type: (EffectParameterClass, EffectParameterType, rows, columns, registers, GLSL read of a register)
TYPES = {
    'bool': (0, 1, 1, 1, 1, '(%s.x != 0.0)'), 'float': (0, 3, 1, 1, 1, '%s.x'),
    'float2': (1, 3, 1, 2, 1, '%s.xy'), 'float3': (1, 3, 1, 3, 1, '%s.xyz'), 'float4': (1, 3, 1, 4, 1, '%s'),
    'float4x4': (2, 3, 4, 4, 4, 'mat4(%s, %s, %s, %s)'),
    'texture2d': (3, 7, 0, 0, 0, 'uniform sampler2D %s;'), 'texturecube': (3, 9, 0, 0, 0, 'uniform samplerCube %s;')}
USAGES = ['Position', 'Color', 'TextureCoordinate', 'Normal', 'Binormal', 'Tangent', 'BlendIndices', 'BlendWeight']
FILTERS = {'linear': 0, 'point': 1}
ADDRESSES = {'wrap': 0, 'clamp': 1}
FIXUP = '''uniform vec4 posFixup;
vec4 fixup(vec4 p)
{
    return vec4(p.x + posFixup.z * p.w, p.y * posFixup.y + posFixup.w * p.w, p.z * 2.0 - p.w, p.w);
}
'''


def string(text):
    """A .NET BinaryWriter string: 7-bit encoded length, then UTF-8."""
    data = text.encode()
    n, prefix = len(data), bytearray()
    while n >= 0x80:
        prefix.append(n & 0x7F | 0x80)
        n >>= 7
    return bytes(prefix) + bytes([n]) + data


def parameter(name, kind, count):
    cls, typ, rows, cols = TYPES[kind][:4]
    head = struct.pack('<BB', cls, typ) + string(name) + string('') + struct.pack('<iBB', 0, rows, cols)
    if count:
        elements = b''.join(parameter('', kind, 0) for _ in range(count))
        return head + struct.pack('<i', count) + elements + struct.pack('<i', 0)
    return head + struct.pack('<ii', 0, 0) + (bytes(4 * rows * cols) if cls < 3 else b'')


def prologue(asset, label, params, registers, is_vertex):
    lines = ['// %s: %s' % (asset, label), 'uniform vec4 Globals[%d];' % registers]
    for name, kind, count, register, _ in params:
        size, read = TYPES[kind][4:]
        if size == 0:
            continue
        index = (lambda k: 'Globals[%d + %d * (i)]' % (register + k, size)) if count else \
                (lambda k: 'Globals[%d]' % (register + k))
        lines.append('#define %s%s %s' % (name, '(i)' if count else '', read % tuple(index(k) for k in range(size))))
    if is_vertex:
        lines.append(FIXUP)
    else:
        lines += [TYPES[kind][5] % name for name, kind, _, _, _ in params if TYPES[kind][4] == 0]
    return '\n'.join(lines) + '\n'


def shader(asset, folder, spec, params, registers, is_vertex):
    file, _, define = spec.partition(':')
    source = (folder / file).read_text()
    code = prologue(asset, spec.split('/')[-1], params, registers, is_vertex) + ('#define %s\n' % define if define else '') + source
    if shutil.which('glslangValidator'):
        check = subprocess.run(['glslangValidator', '-d', '--stdin', '-S', 'vert' if is_vertex else 'frag'],
                               input=code, capture_output=True, text=True)
        if check.returncode:
            sys.exit('%s: %s does not compile (line numbers count %d generated lines):\n%s'
                     % (asset, spec, code.count('\n') - source.count('\n'), check.stdout))
    data = code.encode('ascii')
    out = struct.pack('<?i', is_vertex, len(data)) + data
    samplers = [] if is_vertex else [p for p in params if TYPES[p[1]][4] == 0]
    out += struct.pack('<B', len(samplers))
    for slot, (name, kind, _, _, state) in enumerate(samplers):
        out += struct.pack('<BBB?', kind == 'texturecube', slot, slot, bool(state))
        if state:
            address = ADDRESSES[state[1]]
            out += struct.pack('<BBBBBBBBiif', address, address, address, 0, 0, 0, 0, FILTERS[state[0]], 4, 0, 0)
        out += string(name) + struct.pack('<B', [p[0] for p in params].index(name))
    out += struct.pack('<BB', 1, 0)  # uses constant buffer 0 (Globals)
    attributes = re.findall(r'attribute\s+vec4\s+a_([A-Za-z]+)(\d+)\s*;', source) if is_vertex else []
    out += struct.pack('<B', len(attributes))
    for usage, index in attributes:
        out += string('a_%s%s' % (usage, index)) + struct.pack('<BBh', USAGES.index(usage), int(index), 0)
    return out


def effect(asset, description):
    params, techniques, registers = [], [], 0
    for line in description.read_text().splitlines():
        words = line.split('#')[0].split()
        if words and words[0] == 'param':
            kind, _, count = words[2].rstrip(']').partition('[')
            params.append((words[1], kind, int(count or 0), registers, words[3:]))
            registers += TYPES[kind][4] * max(int(count or 0), 1)
        elif words and words[0] == 'technique':
            techniques.append(words[1:])
    shaders, bodies = [], []
    for _, vs, ps in techniques:
        for spec, is_vertex in (vs, True), (ps, False):
            if spec != '-' and (spec, is_vertex) not in shaders:
                shaders.append((spec, is_vertex))
                bodies.append(shader(asset, description.parent, spec, params, registers, is_vertex))
    constants = [(i, p[3] * 16) for i, p in enumerate(params) if TYPES[p[1]][4]]
    body = struct.pack('<i', 1) + string('Globals') + struct.pack('<hi', registers * 16, len(constants))
    body += b''.join(struct.pack('<iH', index, offset) for index, offset in constants)
    body += struct.pack('<i', len(bodies)) + b''.join(bodies)
    body += struct.pack('<i', len(params)) + b''.join(parameter(p[0], p[1], p[2]) for p in params)
    body += struct.pack('<i', len(techniques))
    for name, vs, ps in techniques:
        index = [-1 if vs == '-' else shaders.index((vs, True)), shaders.index((ps, False))]
        body += string(name) + struct.pack('<ii', 0, 1) + string('') + struct.pack('<iii???', 0, *index, 0, 0, 0)
    key = 0x811C9DC5  # FNV-1a of the body: MonoGame caches effects by this key
    for byte in body:
        key = (key ^ byte) * 0x01000193 & 0xFFFFFFFF
    mgfx = b'MGFX' + struct.pack('<BBI', 10, 0, key) + body + b'MGFX'
    content = b'\x01' + string('Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework')
    content += struct.pack('<iBBi', 0, 0, 1, len(mgfx)) + mgfx
    return b'XNBd\x05\x01' + struct.pack('<I', 10 + len(content)) + content


def main(out, *roots):
    for root in map(Path, roots):
        for description in sorted(root.rglob('*.effect')):
            asset = (Path(root.name) / description.relative_to(root)).with_suffix('')
            target = Path(out) / asset.with_suffix('.xnb')
            target.parent.mkdir(parents=True, exist_ok=True)
            target.write_bytes(effect(asset.as_posix(), description))


if __name__ == '__main__':
    main(*sys.argv[1:])
