/*
 * 后台页面脚本: 列表表格(.lr-grid)、添加编辑表单(.lr-form)、提示框 Alert
 * 页面地址为 /{webId}/{controller}/{action}, 接口地址为 /api/{webId}/{controller}/{action}
 */
(function ($, window, document) {
    'use strict';

    var webId = (window.location.pathname.split('/')[1] || '');

    /** 接口地址 */
    function apiUrl(controller, action) {
        return '/api/' + encodeURIComponent(webId) + '/' + encodeURIComponent(controller) + '/' + action;
    }

    /** 页面地址: 完整地址或以/开头的地址不变, 其余放到 /{webId}/{controller}/ 下 */
    function pageUrl(controller, url) {
        if (!url || /^([a-z][a-z0-9+.\-]*:|\/|\?|#)/i.test(url) || !controller) {
            return url || '';
        }
        return '/' + encodeURIComponent(webId) + '/' + encodeURIComponent(controller) + '/' + url;
    }

    /** 翻译表(原文=>译文) */
    function translator($el) {
        var map = $el.data('translate') || {};
        return function (text) {
            return (map && map[text]) ? map[text] : text;
        };
    }

    function escapeHtml(s) {
        return String(s === null || s === undefined ? '' : s).replace(/[&<>"']/g, function (c) {
            return { '&': '&amp;', '<': '&lt;', '>': '&gt;', '"': '&quot;', "'": '&#39;' }[c];
        });
    }

    /**
     * 提示框
     * @param message 提示信息
     * @param seconds 显示秒数
     * @param url 关闭后: 'back' 返回上一页, 其它非空地址则跳转
     * @param reload 关闭后刷新本页(没有url时)
     * @param type 'success' / 'error' / 'info'
     * @param lock 显示期间遮住页面
     */
    window.Alert = function (message, seconds, url, reload, type, lock) {
        seconds = Number(seconds);
        if (!(seconds > 0)) {
            seconds = 2;
        }
        var $mask = lock ? $('<div class="lr-mask"></div>').appendTo(document.body) : $();
        var $box = $('<div class="lr-alert" role="alert"></div>').addClass('lr-alert-' + (type || 'info')).text(message === null || message === undefined ? '' : message).appendTo(document.body);
        window.setTimeout(function () {
            $box.remove();
            $mask.remove();
            if (url === 'back') {
                window.history.back();
            } else if (url) {
                window.location.href = url;
            } else if (reload) {
                window.location.reload();
            }
        }, seconds * 1000);
    };

    /** POST 表单字段到接口, 回调得到 ResultModel */
    function post(url, data, done) {
        $.ajax({ type: 'POST', url: url, data: data, dataType: 'json', traditional: true })
            .done(function (result) {
                done(result || { success: false, showMessage: '' });
            })
            .fail(function (xhr) {
                var result = xhr.responseJSON;
                done(result && result.showMessage !== undefined ? result : { success: false, showMessage: '请求失败(' + xhr.status + ')' });
            });
    }

    /* ---------------- 表格 ---------------- */

    function Grid($grid) {
        var self = this;
        var tr = translator($grid);
        var $thead = $grid.find('thead tr');
        var columns = [];
        var buttons = [];
        var hasCheck = $thead.find('.lr-checkall').length > 0;
        $thead.children('th[data-field]').each(function () {
            columns.push({ field: $(this).attr('data-field'), align: $(this).attr('data-align') });
        });
        $thead.children('th.lr-colbtn').each(function () {
            var $th = $(this);
            buttons.push({
                name: $th.attr('data-name'), kind: $th.attr('data-kind'), controller: $th.attr('data-controller'),
                url: $th.attr('data-url'), target: $th.attr('data-target'), icon: $th.attr('data-icon'),
                align: $th.attr('data-align'), text: $th.attr('data-text')
            });
        });
        var colspan = columns.length + buttons.length + (hasCheck ? 1 : 0);
        var usePager = String($grid.attr('data-pager')) === 'true';
        var rp = parseInt($grid.attr('data-rp'), 10) || 20;
        var page = 1;

        function message(text) {
            $grid.find('tbody').html('<tr><td class="lr-empty" colspan="' + colspan + '">' + escapeHtml(text) + '</td></tr>');
        }

        function searchData() {
            var data = { page: page, rp: rp, lang: $grid.attr('data-lang') || '' };
            $grid.find('.lr-search').serializeArray().forEach(function (field) {
                if (field.value !== '') {
                    data[field.name] = data.hasOwnProperty(field.name) ? data[field.name] + ',' + field.value : field.value;
                }
            });
            return data;
        }

        function fill(template, row, value) {
            return String(template || '').replace(/\{id\}/g, encodeURIComponent(row.id == null ? '' : row.id))
                .replace(/\{value\}/g, encodeURIComponent(value == null ? '' : value));
        }

        function render(content) {
            var rows = (content && content.rows) || [];
            var $tbody = $grid.find('tbody').empty();
            if (!rows.length) {
                message(tr('没有数据'));
            }
            rows.forEach(function (row) {
                var $tr = $('<tr></tr>').attr('data-id', row.id);
                if (hasCheck) {
                    var $td = $('<td class="lr-check-col"></td>').appendTo($tr);
                    if (row.id && row.id !== '0') {
                        $('<input type="checkbox" class="lr-row-check" />').val(row.id).appendTo($td);
                    }
                }
                columns.forEach(function (column) {
                    var cell = row.cells ? row.cells[column.field] : '';
                    $('<td></td>').css('text-align', column.align || '').html(cell).appendTo($tr);
                });
                buttons.forEach(function (button) {
                    var $td = $('<td></td>').css('text-align', button.align || '').appendTo($tr);
                    var value = row.buttons ? row.buttons[button.name] : null;
                    if (value === null || value === undefined) {
                        return;
                    }
                    var url = fill(button.url, row, value);
                    if (button.kind === 'post') {
                        $('<button type="button" class="lr-btn lr-rowbtn"></button>').addClass('lr-icon-' + (button.icon || ''))
                            .text(button.text).on('click', function () { self.postUrl(button.controller, url); }).appendTo($td);
                    } else {
                        var $a = $('<a class="lr-btn lr-rowbtn"></a>').addClass('lr-icon-' + (button.icon || ''))
                            .attr('href', pageUrl(button.controller, url)).text(button.text).appendTo($td);
                        if (button.target) {
                            $a.attr('target', button.target);
                        }
                    }
                });
                $tbody.append($tr);
            });
            $grid.find('.lr-checkall').prop('checked', false);
            if (usePager) {
                var total = Math.max(Number(content && content.total) || 0, rows.length);
                // 接口返回了全部数据时只有当前一页
                var pages = rows.length >= total ? page : Math.max(page, Math.ceil(total / rp));
                var $pager = $grid.find('.lr-pager').empty();
                $('<button type="button" class="lr-btn"></button>').text(tr('上一页')).prop('disabled', page <= 1)
                    .on('click', function () { page--; self.load(); }).appendTo($pager);
                $('<span class="lr-pageinfo"></span>').text(' ' + page + ' / ' + pages + ' (' + total + ') ').appendTo($pager);
                $('<button type="button" class="lr-btn"></button>').text(tr('下一页')).prop('disabled', page >= pages)
                    .on('click', function () { page++; self.load(); }).appendTo($pager);
            }
        }

        /** 读取数据 */
        this.load = function () {
            message(tr('加载中...'));
            post(apiUrl($grid.attr('data-controller'), $grid.attr('data-action')), searchData(), function (result) {
                if (result.success) {
                    render(result.content);
                } else {
                    message(tr(result.showMessage));
                    window.Alert(tr(result.showMessage), 3, '', false, 'error', false);
                }
            });
        };

        /** 地址 action?a=1&b=2 中的参数提交到接口 action 后刷新 */
        this.postUrl = function (controller, url) {
            var parts = String(url).split('?');
            var data = { lang: $grid.attr('data-lang') || '' };
            (parts[1] || '').split('&').forEach(function (pair) {
                if (pair) {
                    var kv = pair.split('=');
                    data[decodeURIComponent(kv[0].replace(/\+/g, ' '))] = decodeURIComponent((kv[1] || '').replace(/\+/g, ' '));
                }
            });
            self.submit(controller || $grid.attr('data-controller'), parts[0], data);
        };

        this.submit = function (controller, action, data) {
            post(apiUrl(controller, action), data, function (result) {
                window.Alert(tr(result.showMessage), 2, '', false, result.success ? 'success' : 'error', false);
                self.load();
            });
        };

        $grid.on('submit', '.lr-search', function (e) {
            e.preventDefault();
            page = 1;
            self.load();
        });
        $grid.on('change', '.lr-checkall', function () {
            $grid.find('.lr-row-check').prop('checked', this.checked);
        });
        $grid.on('click', '.lr-gbtn', function () {
            var $btn = $(this);
            if ($btn.attr('data-kind') === 'post') {
                var ids = $grid.find('.lr-row-check:checked').map(function () { return this.value; }).get();
                if (!ids.length) {
                    window.Alert(tr('请选择要操作的信息'), 2, '', false, 'error', false);
                    return;
                }
                self.submit($btn.attr('data-controller'), $btn.attr('data-action'), { id: ids.join(','), lang: $grid.attr('data-lang') || '' });
            } else {
                window.location.href = pageUrl($btn.attr('data-controller'), $btn.attr('data-action'));
            }
        });
        this.load();
    }

    /* ---------------- 表单 ---------------- */

    /** 添加/编辑页对应的列表页: 最后一段的 Add/Edit 换成 List */
    function listUrl() {
        var path = window.location.pathname;
        var next = path.replace(/(Add|Edit)$/, 'List');
        return next !== path ? next : (document.referrer || path);
    }

    function Form($form) {
        var tr = translator($form);

        function tip($item, text, isError) {
            $item.find('.lr-tip').text(text || '').toggleClass('lr-tip-error', !!isError);
        }

        function itemValue($item) {
            var name = $item.attr('data-name');
            var $fields = $item.find('[name]').filter(function () { return this.name === name; });
            if ($fields.filter(':checkbox').length) {
                return $fields.filter(':checked').map(function () { return this.value; }).get().join(',');
            }
            return $fields.length ? String($fields.val() || '') : null;
        }

        /** 长度检查(与服务器端 InputValidator 相同) */
        function validate() {
            var ok = true;
            $form.find('.lr-item[data-msg]').each(function () {
                var $item = $(this);
                var value = itemValue($item);
                if (value === null) {
                    return;
                }
                var min = parseFloat($item.attr('data-min'));
                var max = parseFloat($item.attr('data-max'));
                var bad = (!isNaN(min) && value.length < min) || (!isNaN(max) && value.length > max);
                if (bad) {
                    // 为空时提示 data-error, 提示框与该项显示同一句
                    var text = value.length === 0 && $item.attr('data-error') ? $item.attr('data-error') : $item.attr('data-msg');
                    tip($item, text, true);
                    if (ok) {
                        window.Alert(text, 2, '', false, 'error', false);
                    }
                    ok = false;
                } else {
                    tip($item, $item.attr('data-hint'), false);
                }
            });
            return ok;
        }

        $form.on('focusin', '.lr-item', function () {
            var $item = $(this);
            if ($item.attr('data-focus')) {
                tip($item, $item.attr('data-focus'), false);
            }
        }).on('focusout', '.lr-item', function () {
            var $item = $(this);
            tip($item, $item.attr('data-hint'), false);
        });

        $form.on('click', '.lr-back', function () {
            window.location.href = listUrl();
        });

        $form.on('submit', function (e) {
            e.preventDefault();
            if (!$form.attr('data-action') || !validate()) {
                return;
            }
            var data = $form.serializeArray();
            data.push({ name: 'lang', value: $form.attr('data-lang') || '' });
            var $submit = $form.find('[type=submit]').prop('disabled', true);
            post(apiUrl($form.attr('data-controller'), $form.attr('data-action')), $.param(data), function (result) {
                $submit.prop('disabled', false);
                if (result.success) {
                    window.Alert(tr(result.showMessage), 1.5, result.content === 'location' ? listUrl() : '', false, 'success', true);
                } else {
                    if (typeof result.content === 'string' && result.content) {
                        $form.find('.lr-item').filter(function () { return $(this).attr('data-name') === result.content; })
                            .each(function () { tip($(this), tr(result.showMessage), true); });
                    }
                    window.Alert(tr(result.showMessage), 3, '', false, 'error', false);
                }
            });
        });
    }

    /** 复制按钮 */
    $(document).on('click', '.lr-copy', function () {
        var $btn = $(this);
        var input = document.getElementById($btn.attr('data-for'));
        if (!input) {
            return;
        }
        var tr = translator($btn.closest('.lr-form'));
        var ok = function () { window.Alert(tr('复制成功'), 1, '', false, 'success', false); };
        var fallback = function () {
            input.select();
            try { document.execCommand('copy'); ok(); } catch (e) { /* 选中后手动复制 */ }
        };
        if (navigator.clipboard && window.isSecureContext) {
            navigator.clipboard.writeText(input.value).then(ok, fallback);
        } else {
            fallback();
        }
    });

    /* ---------------- 样式 ---------------- */

    var css = [
        'body.lr-page{font-family:"Microsoft YaHei","PingFang SC",Arial,sans-serif;font-size:14px;color:#333;margin:0;padding:16px 20px;background:#f5f6f8}',
        '.lr-title{font-size:18px;margin:0 0 14px}',
        '.lr-search,.lr-toolbar{margin:0 0 10px}',
        '.lr-search-item{display:inline-block;margin:0 10px 6px 0}',
        '.lr-btn{display:inline-block;padding:4px 12px;border:1px solid #c9ccd1;border-radius:3px;background:#fff;color:#333;cursor:pointer;text-decoration:none;font-size:13px;line-height:20px}',
        '.lr-btn:hover{border-color:#1e9fff;color:#1e9fff}.lr-btn[disabled]{opacity:.5;cursor:default}',
        '.lr-primary{background:#1e9fff;border-color:#1e9fff;color:#fff}.lr-primary:hover{color:#fff;opacity:.9}',
        '.lr-table{width:100%;border-collapse:collapse;background:#fff}',
        '.lr-table th,.lr-table td{border:1px solid #e2e4e8;padding:7px 8px;text-align:left;word-break:break-all}',
        '.lr-table th{background:#f0f2f5;font-weight:normal}.lr-table tbody tr:hover{background:#f8fafc}',
        '.lr-check-col{width:28px;text-align:center!important}.lr-empty{text-align:center!important;color:#999}',
        '.lr-pager{margin-top:10px}.lr-pageinfo{color:#666}',
        '.lr-input,.lr-select{padding:5px 8px;border:1px solid #c9ccd1;border-radius:3px;font-size:13px;min-width:180px;box-sizing:border-box}',
        '.lr-form{background:#fff;padding:10px 20px 20px;max-width:900px}.lr-form fieldset{border:0;padding:0;margin:0}',
        '.lr-form legend{font-size:15px;font-weight:bold;padding:10px 0}',
        '.lr-item{display:flex;align-items:flex-start;margin:0 0 12px}',
        '.lr-label{width:140px;flex:none;text-align:right;padding:6px 12px 0 0}',
        '.lr-field{flex:none;min-width:320px;max-width:520px}.lr-field .lr-input,.lr-field .lr-select{width:320px}',
        '.lr-field .lr-copy-input{width:calc(100% - 60px);min-width:260px}',
        '.lr-check{display:inline-block;margin:5px 14px 2px 0}.lr-readonly{display:inline-block;padding-top:6px}',
        '.lr-tip{padding:6px 0 0 10px;color:#999;font-size:12px}.lr-tip-error{color:#e53935}',
        '.lr-actions{padding-left:140px}',
        '.lr-alert{position:fixed;left:50%;top:20%;transform:translateX(-50%);z-index:10000;padding:12px 24px;border-radius:4px;background:rgba(0,0,0,.78);color:#fff;max-width:80%}',
        '.lr-alert-error{background:#e53935}.lr-alert-success{background:#43a047}',
        '.lr-mask{position:fixed;left:0;top:0;right:0;bottom:0;z-index:9999;background:rgba(0,0,0,.15)}'
    ].join('\n');
    $('<style></style>').text(css).appendTo(document.head || document.documentElement);

    $(function () {
        $('.lr-grid').each(function () {
            $(this).data('grid', new Grid($(this)));
        });
        $('.lr-form').each(function () {
            Form($(this));
        });
    });
})(window.jQuery, window, document);
